/*
 * Sends named user actions to App Center Analytics, one event per call to LogActivity.
 */
using Microsoft.AppCenter.Analytics;

namespace DynamicTemplateMaker.Logic
{
    public class AppAnalytics
    {

        /// <summary>
        /// Each member's name is the event name that gets recorded, so renaming a member changes
        /// what the reports show.
        /// </summary>
        public enum AppEvent
        {
            NewProposalGenerated,
            AddMoreContent,
            RegisterWithUs,
            RegisterLater,
            CopyProposal,
            AdvancedEditReadOnly,
            AdvancedCopyOpenEmail,
            AdvancedSaveDraft,
            WizardHomeButton,
            ManageTemplates,
            ManageSectionTypes,
            ManageSections,
            ManageDrafts,
            RestoreDefaults,
            Purchase,
            VisitOurWebsite,
            RegisterLink,
            NewTemplate,
            NewSectionType,
            NewSection,
            InserProfileFields,
            PurchaseAdFreeButton,
            FirstTimeUserSession,
            ReturningUserSession,
            ExportAsWord,
            ExportAsPdf,
            StartPageDraftItemSelected
        };

        public static void LogActivity(AppEvent e)
        {
            // No properties are attached; only the event name is tracked.
            Analytics.TrackEvent(e.ToString(), null);
        }
    }
}
