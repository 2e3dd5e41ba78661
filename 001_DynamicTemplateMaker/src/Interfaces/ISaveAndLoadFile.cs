/*
 * Declares file access: saving and loading text, loading UserProfileSection lists, and fetching
 * system proposals by type as string dictionaries nested three levels deep.
 */
using DynamicTemplateMaker.Logic.Database.Entities;
using System.Collections.Generic;

namespace DynamicTemplateMaker.Interfaces
{
	public interface ISaveAndLoadFile
    {
		void SaveText(string filename, string text);
		
        string LoadText(string filename, string path);

        List<UserProfileSection> LoadUserProfileFields(string filename);

        Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetSystemProposals(string type);
    }
}
