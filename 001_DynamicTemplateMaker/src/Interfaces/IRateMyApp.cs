/*
 * Declares a contract whose single member shows a rate-the-app dialog.
 */
namespace DynamicTemplateMaker.Interfaces
{
	public interface IRateMyApp
	{
		void ShowDialog();
	}
}
