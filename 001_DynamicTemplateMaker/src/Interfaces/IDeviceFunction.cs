/*
 * Declares device helpers for a HUD and toasts; ProposalFunctions passes its exported Word and PDF
 * streams to SaveTextAsync.
 */
using System.IO;

namespace DynamicTemplateMaker.Interfaces
{
	public interface IDeviceFunction
	{
		void ShowHUD(string message);

		void DismissHUD();

        void MakeToast(string message);

        void SaveTextAsync(string filename, string contentType, MemoryStream s);
    }
}
