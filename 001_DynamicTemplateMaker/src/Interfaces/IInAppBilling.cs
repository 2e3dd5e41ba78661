/*
 * Declares an in-app billing contract with initialization and a purchase for an email.
 */
namespace DynamicTemplateMaker.Interfaces
{
	public interface IInAppBilling
	{
		void Init();

		void Purchase(string email);
	}
}
