/*
 * A persisted template holding only a name. Save inserts when Id is 0 and adopts the repository's
 * maximum Id; otherwise it updates the name by Id. Delete first removes the template's category
 * mappings through a separate repository and then removes the template row.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class Template : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private string _Name;

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // Name must be non-null, because Equals is called on the incoming value.
                if (value.Equals(this._Name, StringComparison.Ordinal))
                    return;

                this._Name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private TemplateRepository repo;

        public Template()
        {
            repo = new TemplateRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                repo.Insert(this.Name);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this.Id, this.Name);
            }
        }

        public void Delete()
        {
            // Mappings go first so none is left pointing at a removed template; this step runs
            // even when Id is 0.
            var categoryRepo = new TemplateCategoryMappingRepository();
            categoryRepo.DeleteTemplateCategories(this.Id);
            repo.DeleteItem(this.Id);
        }
    }
}
