/*
 * Builds a carousel wizard of section-selection pages, followed by one output page where the
 * chosen sections are joined into proposal text that the user can edit, copy, email, save as a
 * draft or export. The selection pages come from all sections, from one category, or from a
 * template's categories in sequence order. Each selection change rebuilds the shared `output` text
 * from every page. UpdateOutput keeps that field, a read-only label and a hidden editor in step.
 * Next and Previous toolbar items are added and removed as the current page and the navigation
 * stack change. Reaching the last page fills `<<field>>` placeholders from the user profile.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DynamicTemplateMaker.Logic;
using System.Windows.Input;
using DynamicTemplateMaker.Logic.Database.Repositories;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Interfaces;
using System.IO;
using DynamicTemplateMaker.Common;
using DynamicTemplateMaker.Controls;
using Microsoft.AppCenter.Analytics;
using System.Text.RegularExpressions;

namespace DynamicTemplateMaker.Views
{
    public partial class Wizard : CarouselPage
    {
        StartPage myParent;
        List<ContentPage> contentPages;
        /// <summary>
        /// Current proposal text, shared by every action. RefreshOutput and
        /// PopulateProfileFieldValues set it directly, and UpdateOutput() with no argument
        /// refreshes it from whichever output control is visible.
        /// </summary>
        string output = "";
        Button btnCopy;
        Button btnHome;
        FontAwesomeLabel draftIcon;
        FontAwesomeLabel editOutputIcon;
        FontAwesomeLabel wordOutputIcon;
        FontAwesomeLabel pdfOutputIcon;
        Editor txtOutput;
        Label lblOutput;
        Button btnAdvanced;

        /// <summary>
        /// Shown when nothing is selected. CheckBlankOutput compares the label text with this
        /// string to decide whether the Options and Copy buttons are enabled.
        /// </summary>
        static string blankOutputMessage = "No section selected.";

        /// <summary>
        /// Created once in the constructor but added to and removed from ToolbarItems only by the
        /// page-change and navigation handlers.
        /// </summary>
        ToolbarItem nextLink;
        ToolbarItem previousLink;

        /// <summary>
        /// Rebuilt from scratch on every selection change, in the same order as the sections appear
        /// in `output`.
        /// </summary>
        List<TemplateSection> selectedSectionsAll;
        /// <summary>
        /// Defaults to a timestamp title such as "Draft - 20240101093000". SaveDraft reads it only
        /// when its save callback runs.
        /// </summary>
        public string DraftTitle { get; set; }
        /// <summary>
        /// The user tapped
        /// </summary>
        private bool userTapped;

        public Wizard(WizardMode mode, int id = 0, StartPage parent = null)
        {
            InitializeComponent();
            myParent = parent;
            Title = "Generate Proposal";

            // Counts one proposal each time a wizard is constructed, before any page exists.
            RegisterUser();

            // Must run before SetBlankOutput and the button lines below, because the output label,
            // editor and buttons are only created inside AddOutputPage.
            CreateControls(mode, id);

            // Neither item is added here. The Next item appears once the navigation handler sees
            // this wizard as the current page with an empty toolbar.
            nextLink = new ToolbarItem("Next", null, GoToNextPage, ToolbarItemOrder.Primary, 0);
            previousLink = new ToolbarItem("Previous", null, GoToPreviousPage, ToolbarItemOrder.Primary, 0);

            // Event handler to take care of Tool Bar items being destroyed when back button is used
            App.Home.HomeNavigation.Pushed += DetailNavigation_LayoutChanged;
            // Both events are subscribed so the toolbar can be restored after the wizard is pushed
            // or after a page above it is popped.
            App.Home.HomeNavigation.Popped += DetailNavigation_LayoutChanged;

            CurrentPageChanged += Wizard_CurrentPageChanged;

            // Starts with the placeholder message, which is why both action buttons are disabled
            // right after.
            SetBlankOutput();
            btnAdvanced.IsEnabled = false;
            btnCopy.IsEnabled = false;

            DraftTitle = "Draft - " + DateTime.Now.ToString("yyyyMMddHHmmss");
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.NewProposalGenerated);
        }

        private void SetBlankOutput()
        {
            UpdateOutput(blankOutputMessage);
        }

        /// <summary>
        /// Children is filled from contentPages in the same order, so both counts are equal and the
        /// index tests below line up. With three pages, index 1 is both the second page and
        /// count-2, so both of those branches run.
        /// </summary>
        private void Wizard_CurrentPageChanged(object sender, EventArgs e)
        {
            var index = Children.IndexOf(CurrentPage);
            if (index == 0)
            {
                // On the first page there is nothing to go back to. This keeps GoToPreviousPage
                // from reaching index -1.
                ToolbarItems.Remove(previousLink);
            }
            if (index == 1)
            {
                if (!ToolbarItems.Contains(previousLink))
                {
                    // When only Next is present, Previous is inserted at position 0 so that it
                    // shows before Next.
                    if (ToolbarItems.Count() == 1)
                    {
                        ToolbarItems.Insert(0, previousLink);
                    }
                    else
                    {
                        ToolbarItems.Add(previousLink);
                    }
                }
            }
            // Coming back from the last page to the one before it restores Next. The "<= 1" test
            // avoids adding it twice when Next is already present.
            if (index == contentPages.Count() - 2)
            {
                if (ToolbarItems.Count() <= 1)
                {
                    ToolbarItems.Add(nextLink);
                }
            }
            // Removing Next on the last page keeps GoToNextPage from stepping past the end of
            // Children.
            if (index == contentPages.Count() - 1)
            {
                ToolbarItems.Remove(nextLink);
                // Placeholders are substituted each time the output page is reached. Values
                // already replaced in `output` stay replaced.
                PopulateProfileFieldValues();
                App.StartPageRef.showInterstetialAd = true;
            }
        }
        private void DetailNavigation_LayoutChanged(object sender, EventArgs e)
        {
            // Once this wizard has left the navigation stack it is never shown again, so it stops
            // listening.
            if (!App.Home.HomeNavigation.Navigation.NavigationStack.Contains(this))
            {
                App.Home.HomeNavigation.Pushed -= DetailNavigation_LayoutChanged;
                App.Home.HomeNavigation.Popped -= DetailNavigation_LayoutChanged;
            }
            // The test is for any Wizard as the current page. Next is added only when this
            // wizard's toolbar is empty, for example after returning to it.
            if (App.Home.HomeNavigation.CurrentPage is Wizard)
            {
                if (ToolbarItems.Count() == 0)
                {
                    ToolbarItems.Add(nextLink);
                }
            }
            else
            {
                ToolbarItems.Remove(previousLink);
                ToolbarItems.Remove(nextLink);
            }
        }
        /// <summary>
        /// Only reachable through the Previous item, which is not shown on page 0, so the index
        /// stays at or above 1.
        /// </summary>
        private void GoToPreviousPage()
        {
            var index = Children.IndexOf(CurrentPage);
            CurrentPage = Children[index - 1];
        }

        /// <summary>
        /// Only reachable through the Next item, which is removed on the last page, so index + 1
        /// stays in range.
        /// </summary>
        private void GoToNextPage()
        {
            var index = Children.IndexOf(CurrentPage);
            CurrentPage = Children[index + 1];
        }

        void OnCopyClicked(object sender, EventArgs e)
        {
            // Pulls any edits from the visible control into `output` so that the copied text
            // matches what is on screen.
            UpdateOutput();

            // If no clipboard service is registered, nothing is copied, but the copy is still
            // logged.
            var clipboardService = DependencyService.Get<IClipboardService>();
            if (clipboardService != null)
                clipboardService.CopyToClipboard(output);

            AppAnalytics.LogActivity(AppAnalytics.AppEvent.CopyProposal);
        }

        void OnHomeClicked(object sender, EventArgs e)
        {
            // Popping the wizard fires the Popped handler, which then unsubscribes because the
            // wizard is no longer on the stack.
            App.Home.HomeNavigation.PopAsync();
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.WizardHomeButton);
        }

        void Demo()
        {
            // File save
            var fileService = DependencyService.Get<ISaveAndLoadFile>();
            if (fileService != null)
            {
                fileService.SaveText("test.txt", "this is test text. my name is ralridex.");
            }
            fileService.LoadText("test.txt", "");

            var temp = new TemplateSectionRepository();
            temp.GetItem(1);

        }

        /// <summary>
        /// Handles SectionSelected from every selection page. It rebuilds the whole text from all
        /// pages rather than patching it, so the text order follows page order, then selection
        /// order within a page. Manual edits in the editor are replaced on each selection change.
        /// </summary>
        void RefreshOutput(object sender, EventArgs e)
        {
            output = "";
            selectedSectionsAll = new List<TemplateSection>();
            foreach (var page in Children)
            {
                // Every page built here has a StackLayout as its Content. The output page has no
                // MultiSelectView, so it adds nothing.
                var view = ((StackLayout)page.Content).Children.FirstOrDefault(x => x is MultiSelectView<TemplateSection>);
                if (view != null)
                {
                    var selectView = (MultiSelectView<TemplateSection>)view;
                    var list = selectView.GetSelection();
                    foreach (var item in list)
                    {
                        // Each section is followed by two line breaks. Selecting sections "A" then
                        // "B" gives "A", blank line, "B", blank line.
                        output = output + item.Content + Environment.NewLine + Environment.NewLine;
                        selectedSectionsAll.Add(item);
                    }
                }
                // Runs once per page inside the loop, so the final pass leaves the complete text.
                // An empty result shows the placeholder, which CheckBlankOutput then detects and
                // uses to disable the buttons.
                UpdateOutput(string.IsNullOrEmpty(output) ? blankOutputMessage : output);

                CheckBlankOutput();
            }
        }

        /// <summary>
        /// Toggles between the read-only label and the editable editor. The same text is kept in
        /// both.
        /// </summary>
        void EditOutput(object sender, EventArgs e)
        {
            // Copies the visible control's text into the hidden one before the swap, so edits
            // survive switching modes.
            UpdateOutput();

            if (txtOutput.IsVisible)
            {
                txtOutput.IsVisible = false;
                lblOutput.IsVisible = true;
                // The pencil means "currently read-only, tap to edit". The lock means "currently
                // editing, tap to lock".
                editOutputIcon.Text = Controls.Icon.FAPencil;
            }
            else
            {
                txtOutput.IsVisible = true;
                lblOutput.IsVisible = false;
                editOutputIcon.Text = Controls.Icon.FALock;
            }
            AppAnalytics.LogActivity(AppAnalytics.AppEvent.AdvancedEditReadOnly);
        }

        private void CreateControls(WizardMode mode, int id = 0)
        {
            contentPages = new List<ContentPage>();
            #region Creating pages
            // Categories and Template modes need a nonzero id and throw otherwise. Any other mode
            // gets no selection pages, only the output page.
            switch (mode)
            {
                case WizardMode.Sections:
                    TemplateSectionRepository sectionRepo = new TemplateSectionRepository();
                    var sections = sectionRepo.GetItems();
                    CreatePage(sections, "Choose Sections");
                    break;
                case WizardMode.Categories:
                    if (id != 0)
                    {
                        var category = new CategoryRepository().GetItem(id);
                        var list = new List<TemplateCategory>();
                        list.Add(category);
                        CreatePagesByCategory(list);
                    }
                    else
                    {
                        throw new Exception("Category Id is missing");
                    }

                    break;
                case WizardMode.Template:
                    if (id != 0)
                    {
                        var tempCatMapping = new TemplateCategoryMappingRepository();
                        // Categories follow the mapping's Sequence order. That order becomes the
                        // order of the pages and of the sections in the output text.
                        var tempCatMappingItems = tempCatMapping.GetTemplateCategories(id).OrderBy(x => x.Sequence);
                        var listCats = new List<TemplateCategory>();
                        CategoryRepository catRepo = new CategoryRepository();
                        foreach (var item in tempCatMappingItems)
                        {
                            listCats.Add(catRepo.GetItem(item.CategoryId));
                        }
                        CreatePagesByCategory(listCats);
                    }
                    else
                    {
                        throw new Exception("Template Id is missing");
                    }
                    break;
                default:
                    break;
            }

            // The output page is always appended last. The last-page logic in
            // Wizard_CurrentPageChanged depends on this.
            AddOutputPage();

            // Pages are added to the carousel only after the list is complete, so Children and
            // contentPages match one to one.
            foreach (var item in contentPages)
            {
                Children.Add(item);
            }
            #endregion
        }

        /// <summary>
        /// Builds the final page: a scrolling area with the heading, the label and the editor, then
        /// a row of tap icons and a row of buttons. All of these controls are stored in fields
        /// because other methods read and toggle them.
        /// </summary>
        private void AddOutputPage()
        {
            // One style class list is shared by all three buttons.
            List<string> clsList = new List<string>();
            clsList.Add("Primary");
            #region Output Page
            var lblHeading = new Label
            {
                Text = "Proposal content",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 10, 10, 0)
            };

            var sep = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, 0, 20, 0),
                Color = Color.LightGray
            };
            btnCopy = new Button { Text = "COPY", StyleClass = clsList, Margin = new Thickness(0, 5, 5, 10), VerticalOptions = LayoutOptions.End, HeightRequest = 40 };
            btnCopy.Clicked += OnCopyClicked;
            btnCopy.WidthRequest = 70;
            btnCopy.FontSize = 13;

            // Each icon is a label with a one-tap gesture that calls the matching handler with
            // null sender and args. None of those handlers read them.
            editOutputIcon =
                new FontAwesomeLabel("Edit")
                {
                    Text = Controls.Icon.FAPencil,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = 20,
                    TextColor = Color.CornflowerBlue,
                    Margin = new Thickness(20, 0, 10, 0)
                };
            editOutputIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((o) =>
                {
                    EditOutput(null, null);
                }),
                NumberOfTapsRequired = 1
            });

            draftIcon =
                   new FontAwesomeLabel("Draft")
                   {
                       Text = Controls.Icon.FAFileO,
                       HorizontalOptions = LayoutOptions.Center,
                       VerticalOptions = LayoutOptions.End,
                       FontSize = 20,
                       TextColor = Color.CornflowerBlue,
                       Margin = new Thickness(10, 0, 10, 0)
                   };
            draftIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((o) =>
                {
                    SaveDraft(null, null);
                }),
                NumberOfTapsRequired = 1
            });


            wordOutputIcon =
                new FontAwesomeLabel("Word")
                {
                    Text = Controls.Icon.FAFileWordO,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = 20,
                    TextColor = Color.CornflowerBlue,
                    Margin = new Thickness(10, 0, 10, 0)
                };
            // The Word and PDF icons share the same userTapped guard. While either export runs,
            // taps on both icons are ignored.
            wordOutputIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async (o) =>
                {
                    try
                    {
                        // userTapped is set before the export is awaited, so further taps on
                        // either export icon return early while an export is still running. It is
                        // cleared when the await finishes or fails.
                        if (userTapped)
                        {
                            return;
                        }

                        userTapped = true;
                        await WordButton_Clicked(null, null);
                        userTapped = false;
                    }
                    catch (Exception)
                    {
                        userTapped = false;
                    }
                }),
                NumberOfTapsRequired = 1
            });

            pdfOutputIcon =
                new FontAwesomeLabel("Pdf")
                {
                    Text = Controls.Icon.FAFilePdfO,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    FontSize = 20,
                    TextColor = Color.CornflowerBlue,
                    Margin = new Thickness(10, 0, 10, 0)
                };
            // Same guard as the Word icon. An exception from the export is swallowed after the
            // flag is cleared, so the icons work again.
            pdfOutputIcon.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async (o) =>
                {

                    try
                    {
                        if (userTapped)
                        {
                            return;
                        }
                        userTapped = true;
                        await PDFButton_Clicked(null, null);
                        userTapped = false;
                    }
                    catch (Exception)
                    {
                        userTapped = false;
                    }
                }),
                NumberOfTapsRequired = 1
            });


            // Disabled by the constructor until real content exists, then enabled or disabled by
            // CheckBlankOutput.
            btnAdvanced = new Button { Text = "Options", StyleClass = clsList, Margin = new Thickness(10, 5, 5, 10), VerticalOptions = LayoutOptions.End, HeightRequest = 40 };
            btnAdvanced.Clicked += ShowActionSheet;
            btnAdvanced.WidthRequest = 85;
            btnAdvanced.FontSize = 13;

            btnHome = new Button { Text = "HOME", StyleClass = clsList, Margin = new Thickness(0, 5, 10, 10), VerticalOptions = LayoutOptions.End, HeightRequest = 40 };
            btnHome.Clicked += OnHomeClicked;
            btnHome.FontSize = 13;
            btnHome.WidthRequest = 70;


            // The label and the editor hold the same text. Only one is visible at a time, and
            // UpdateOutput treats the visible one as the source.
            lblOutput = new Label { VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(10, 10, 10, 10), FontSize = 12 };
            txtOutput = new Editor { VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(10, 10, 10, 10), FontSize = 12 };
            txtOutput.IsVisible = false;
            // The editor does not grow with its text on its own, so the page layout is remeasured
            // on every change.
            txtOutput.TextChanged += (sender, e) =>
            {
                // Hack to resize the editor when the text changes
                InvalidateMeasure();
            };
            var scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
            scrollView.Content = new StackLayout
            {
                Children =
                {
                   lblHeading,
                   sep,
                   lblOutput,
                   txtOutput
                }
            };

            var iconBar = new StackLayout
            {
                Children =
                {
                    editOutputIcon , draftIcon, wordOutputIcon, pdfOutputIcon
                },
                Orientation = StackOrientation.Horizontal
            };
            var buttonBar = new StackLayout
            {
                Children =
                {
                    btnAdvanced , btnCopy, btnHome
                },
                Orientation = StackOrientation.Horizontal
            };
            contentPages.Add(
            new ContentPage
            {
                Content =
                new StackLayout
                {
                    Children = { scrollView ,
                        iconBar,
                        buttonBar
                    }
                }
            });
            #endregion
        }

        /// <summary>
        /// Updates the output.
        /// </summary>
        /// <param name="output">The output.</param>
        void UpdateOutput(string output = null)
        {
            // With text given, both controls are overwritten but the `output` field is left
            // unchanged; callers that pass text have already set it or pass the placeholder. With
            // no argument, the visible control wins, and its text is copied to the hidden control
            // and to `output`.
            if (output != null)
            {
                txtOutput.Text = output;
                lblOutput.Text = output;
            }
            else
            {
                // The editor is visible only in edit mode, so typed changes are taken from it.
                // Otherwise the label is the source.
                if (txtOutput.IsVisible)
                {
                    lblOutput.Text = txtOutput.Text;
                    this.output = txtOutput.Text;
                }
                else
                {
                    txtOutput.Text = lblOutput.Text;
                    this.output = lblOutput.Text;
                }
            }
        }

        /// <summary>
        /// Creates the page.
        /// </summary>
        /// <param name="sections">The sections.</param>
        /// <param name="title">The title.</param>
        private void CreatePage(IEnumerable<TemplateSection> sections, string title)
        {
            // The section list is copied, and the view raises SectionSelected, which RefreshOutput
            // handles for all pages together.
            MultiSelectView<TemplateSection> selectView = new MultiSelectView<TemplateSection>(sections.ToList());
            selectView.VerticalOptions = LayoutOptions.FillAndExpand;

            selectView.SectionSelected += RefreshOutput;
            contentPages.Add(new ContentPage
            {
                Content = new StackLayout
                {
                    Children =
            {
                new Label { Text = title, FontAttributes = FontAttributes.Bold, Margin=new Thickness(10,10,0,0) },
                new BoxView { HeightRequest = 1, Margin=new Thickness(0,0,20,0),Color = Color.LightGray },
                selectView,
                new AdView {HeightRequest = 50, WidthRequest = 320, VerticalOptions = LayoutOptions.EndAndExpand}
            }
                }
            });
        }

        /// <summary>
        /// Edits the section menu clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        void EditSectionMenu_Clicked(object sender, EventArgs e)
        {
            // The menu item's CommandParameter is converted to a 16-bit integer. Values outside
            // the Int16 range make Convert throw an OverflowException.
            var sectionId = Convert.ToInt16(((MenuItem)sender).CommandParameter);
            App.Home.HomeNavigation.Navigation.PushModalAsync(new AddSection(sectionId, null));
        }

        /// <summary>
        /// Creates one selection page per category in the order given, titled with the category
        /// name. Sections keep the mapping order. A category with no mappings gives an empty page.
        /// </summary>
        private void CreatePagesByCategory(IEnumerable<TemplateCategory> cats)
        {
            TemplateSectionRepository secrepo = new TemplateSectionRepository();
            CategorySectionMappingRepository catSecRepo = new CategorySectionMappingRepository();
            foreach (var item in cats)
            {
                List<TemplateSection> listSections = new List<TemplateSection>();
                var listCatSecMapping = catSecRepo.GetCategorySections(item.Id);
                foreach (var mapping in listCatSecMapping)
                {
                    listSections.Add(secrepo.GetItem(mapping.SectionId));
                }
                // Pages are added to contentPages here and only copied to the carousel later by
                // CreateControls.
                CreatePage(listSections, item.Name);
            }
        }

        /// <summary>
        /// The proposal reaches the email only through the clipboard. The email service is opened
        /// with empty arguments after the text is copied.
        /// </summary>
        void SendEmail(object sender, EventArgs e)
        {
            UpdateOutput();

            var emailService = DependencyService.Get<IEmailFunction>();
            // OnCopyClicked calls UpdateOutput again and copies `output` to the clipboard.
            OnCopyClicked(null, null);

            emailService.SendEmail("", "", "", "");

            AppAnalytics.LogActivity(AppAnalytics.AppEvent.AdvancedCopyOpenEmail);
        }

        void SaveDraft(object sender, EventArgs e)
        {
            UpdateOutput();
            var repo = new DraftRepository();
            // The content is captured now, before the title popup is shown. Edits made after this
            // point are not part of this draft.
            var draft = new Draft
            {
                Content = txtOutput.Text
            };
            // The draft is saved only if the popup invokes the callback. The name is read from
            // DraftTitle at that moment, so a change made to it before then is used.
            App.Home.HomeNavigation.Navigation.PushAsync(new DraftTitlePopup(this, () =>
            {
                draft.Name = DraftTitle;
                draft.Save();
                AppAnalytics.LogActivity(AppAnalytics.AppEvent.AdvancedSaveDraft);
            }));
        }

        /// <summary>
        /// The action sheet returns the chosen button's text. Cancel or dismissal falls through to
        /// the default case and does nothing.
        /// </summary>
        private async void ShowActionSheet(object sender, System.EventArgs e)
        {
            switch (
                         await DisplayActionSheet("Advanced options",
                         "Cancel",
                         null,
                         "Edit/Readonly",
                         "Copy/Email", "Save Draft", "Export as Word", "Export as Pdf"))
            {
                case "Copy/Email":
                    SendEmail(null, null);
                    break;
                case "Edit/Readonly":
                    EditOutput(null, null);
                    break;
                case "Save Draft":
                    SaveDraft(null, null);
                    break;
                case "Export as Word":
                    await WordButton_Clicked(null, null);
                    break;
                case "Export as Pdf":
                    await PDFButton_Clicked(null, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps one running proposal count. A max id of 0 means no statistics row exists yet, so a
        /// row is created with count 1. Otherwise the latest row's count is incremented and saved.
        /// </summary>
        private void RegisterUser()
        {
            var repo = new AppStatisticsRepository();
            var maxId = repo.GetMaxId();
            if (maxId == 0)
            {
                var stat = new AppStatistics()
                {
                    LastUsageDate = DateTime.Now.ToString(),
                    ProposalCount = 1
                };
                stat.Save();
            }
            else
            {

                var stat = repo.GetItem(maxId);
                stat.ProposalCount = stat.ProposalCount + 1;
                stat.Save();
            }
        }

        /// <summary>
        /// Checks the blank output.
        /// </summary>
        private void CheckBlankOutput()
        {
            // The check is by exact text, so any output that differs from the placeholder enables
            // both the Options and Copy buttons.
            if (lblOutput.Text == blankOutputMessage)
            {
                btnAdvanced.IsEnabled = false;
                btnCopy.IsEnabled = false;
            }
            else
            {
                btnAdvanced.IsEnabled = true;
                btnCopy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Populates the profile field values.
        /// </summary>
        private void PopulateProfileFieldValues()
        {
            // Matches "<<", one or more letters, digits, underscores or spaces, then ">>".
            // "<<First Name>>" is matched, and the lookup key becomes "First Name" after the angle
            // brackets are trimmed. It works on the `output` field rather than the controls.
            var matches = new Regex("<<[\\w ]+>>").Matches(output);
            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (Match item in matches)
            {

                // A placeholder used several times is looked up only once.
                if (!dict.ContainsKey(item.Value))
                {
                    dict.Add(item.Value, UserProfileManager.GetFieldValue(item.Value.TrimStart('<').TrimEnd('>')));
                }
            }


            // Placeholders whose profile value is null or empty stay in the text as written. Every
            // other occurrence of a found placeholder is replaced.
            foreach (var item in dict)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    output = output.Replace(item.Key, item.Value);
                }
            }

            // The substituted text is pushed to both controls. The placeholder message is shown
            // only if `output` is empty.
            UpdateOutput(string.IsNullOrEmpty(output) ? blankOutputMessage : output);
        }

        async Task<bool> WordButton_Clicked(object sender, EventArgs e)
        {
            // The export runs on a worker thread so the UI stays responsive. UpdateOutput runs
            // first so that text typed in the editor is what gets exported.
            UpdateOutput();
            await Task.Run(() =>
            {
                ProposalFunctions.ExportAsWord(output);
            });
            return true;
        }

        async Task<bool> PDFButton_Clicked(object sender, EventArgs e)
        {
            // Same order as the Word export: sync the visible text into `output`, then export it
            // on a worker thread. The method always returns true once the export finishes.
            UpdateOutput();
            await Task.Run(() =>
            {

                ProposalFunctions.ExportAsPdf(output);
            });
            return true;
        }
    }
}
