/*
 * Shows a user's templates from the web service and copies a chosen one into the local database.
 * The page's view model asks ContentWriterService for the list. In the callback it fills Templates
 * and sets ShowGrid or ShowNoTempaltes for the bindings. DownloadCommand hands a list item to
 * DownloadTemplate, which fetches the full package and saves a local Template. SaveSectionTypes
 * then turns each section type into a category, and SaveSection stores that type's sections with
 * their mapping rows. Every request shows the HUD first, and each callback path dismisses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using DynamicTemplateMaker.Services;
using DynamicTemplateMaker.Logic.Dtos;
using Xamarin.Forms;
using DynamicTemplateMaker.Interfaces;
using DynamicTemplateMaker.Logic.Database.Entities;
using DynamicTemplateMaker.Logic.Database.Repositories;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Template = DynamicTemplateMaker.Logic.Database.Entities.Template;

namespace DynamicTemplateMaker.ContentProviders.Views
{
    public partial class TemplateListGlobal : ContentPage
    {
        /// <summary>
        /// An error while building the page is shown in an alert.
        /// </summary>
        public TemplateListGlobal(string userId)
        {
            // Only failures while building the page land here; the list request reports its
            // failure through the callback, with a toast, not by throwing.
            try
            {
                InitializeComponent();
                Title = "Templates";
                var viewModel = new TemplateListViewModel(userId);
                this.BindingContext = viewModel;
            }
            catch (Exception ex)
            {
                // The alert goes to the application's main page on the UI thread, since this page
                // is still in its constructor and not on screen.
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert("Error", "The templates could not be loaded: " + ex.Message, "Ok"));
            }
            
        }
    }

    public class TemplateListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool showGrid;
        public bool ShowGrid
        {
            get
            {
                return showGrid;
            }

            set
            {
                // Notifies only on a real change, so setting the same value twice raises no event.
                if (showGrid != value)
                {
                    showGrid = value;
                    OnPropertyChanged("ShowGrid");
                }
            }
        }

        bool showNoTempaltes;
        public bool ShowNoTempaltes
        {
            get
            {
                return showNoTempaltes;
            }

            set
            {
                if (showNoTempaltes != value)
                {
                    showNoTempaltes = value;
                    OnPropertyChanged("ShowNoTempaltes");
                }
            }
        }

        public string UserId { get; set; }
        public ICommand DownloadCommand { get; private set; }
        /// <summary>
        /// Stays null when the server returns no templates, because the callback assigns it only
        /// for a non-empty list.
        /// </summary>
        ObservableCollection<TemplateDetail> templates;
        public ObservableCollection<TemplateDetail> Templates
        {
            get
            {
                return templates;
            }
            set
            {
                templates = value;
                OnPropertyChanged("Templates");
            }
        }

        /// <summary>
        /// The string passed must match the property name exactly, or bound views won't update.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TemplateListViewModel(string userId)
        {
            UserId = userId;
            // The command parameter, a TemplateDetail from the list, is passed straight to
            // DownloadTemplate.
            DownloadCommand = new Command<TemplateDetail>(DownloadTemplate);
            var hud = DependencyService.Get<IDeviceFunction>();
            // The HUD is hidden in the callback, which gets null for a failed request.
            hud.ShowHUD("Loading...");
            ContentWriterService.GetTemplatesAsync(UserId, (result) =>
            {
                if (result == null)
                {
                    hud.DismissHUD();
                    hud.MakeToast("The templates could not be loaded.");
                    return;
                }
                var items = new ObservableCollection<TemplateDetail>(result);

                // With three templates the list is assigned and the grid shown; with none only the
                // message flag is set and Templates keeps its previous value.
                if (items.Count() > 0)
                {
                    Templates = items;
                    ShowGrid = true;
                    ShowNoTempaltes = false;
                }
                else 
                {
                    ShowNoTempaltes = true;
                    ShowGrid = false;
                }
                hud.DismissHUD();
                
            });
        }

        private void DownloadTemplate(TemplateDetail item)
        {
            var hud = DependencyService.Get<IDeviceFunction>();
            hud.ShowHUD("Downloading...");
            ContentWriterService.GetTemplateDataAsync(UserId, item.Id, (result) =>
            {
                if (result == null)
                {
                    hud.DismissHUD();
                    hud.MakeToast("The template could not be downloaded.");
                    return;
                }
                //Save template
                var template = new Template()
                {
                    Name = result.Name
                };
                // Saved first so that template.Id can serve as the key for the category mappings
                // below.
                template.Save();

                SaveSectionTypes(result, template.Id);

                // The start page reloads its list only after every row of the package is saved.
                App.StartPageRef.RefreshList();
                hud.DismissHUD();
                hud.MakeToast("Download successful");
            });
        }

        /// <summary>
        /// Turns each remote section type into a local TemplateCategory with a
        /// TemplateCategoryMapping to the new template. Both take their sequence from the first
        /// TemplateSectionTypeMappings entry for that type, and a null Sequence is read as 0. First
        /// throws when no entry matches, so every section type needs one.
        /// </summary>
        private static void SaveSectionTypes(TemplatePackage result, int templateId)
        {
            foreach (var st in result.SectionTypes)
            {
                var cat = new TemplateCategory()
                {
                    Name = st.Name,
                    Sequence = result.TemplateSectionTypeMappings.First(x => x.SectionTypeId == st.Id)?.Sequence ?? 0
                };
                cat.Save();
                var tempCatMapping = new TemplateCategoryMapping()
                {
                    TemplateId = templateId,
                    CategoryId = cat.Id,
                    Sequence = result.TemplateSectionTypeMappings.First(x => x.SectionTypeId == st.Id)?.Sequence ?? 0
                };
                tempCatMapping.Save();
                //Get list of sections
                var sectionIds = result.SectionTypeSectionMappings.Where(x => x.SectionTypeId == st.Id).Select(x=>x.SectionId).ToList();
                var sectionsInThisSectionType = result.Sections.Where(x => sectionIds.Contains(x.Id));

                SaveSection(result, sectionsInThisSectionType, cat.Id, st.Id);

            }
        }

        /// <summary>
        /// sectionTypeId is the local category Id used for the mapping row, while
        /// remoteSectionTypeId is the server Id used to find each section's sequence. For section 7
        /// in type 3, the pair (7, 3) picks the mapping, and First throws if it is absent.
        /// </summary>
        private static void SaveSection(TemplatePackage result, IEnumerable<Section> sections, int sectionTypeId, int remoteSectionTypeId)
        {
            foreach (var s in sections)
            {
                var sectionRef = new TemplateSection()
                {
                    Name = s.Name,
                    Sequence = result.SectionTypeSectionMappings.First(x => x.SectionId == s.Id && x.SectionTypeId == remoteSectionTypeId)?.Sequence ?? 0,
                    Content = s.Content
                };
                sectionRef.Save();
                var catSecMapping = new CategorySectionMapping()
                {
                    CategoryId = sectionTypeId,
                    SectionId = sectionRef.Id,
                    Sequence = result.SectionTypeSectionMappings.First(x => x.SectionId == s.Id && x.SectionTypeId == remoteSectionTypeId)?.Sequence ?? 0
                };
                catSecMapping.Save();
            }
        }
    }
}
