/*
 * Declares a contract whose single member shows an interstitial ad.
 */
namespace DynamicTemplateMaker.Interfaces
{
	public interface IAdInterstitial
	{
		void ShowAd();
    }
}
