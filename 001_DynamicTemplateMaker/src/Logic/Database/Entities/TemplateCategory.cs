using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    /// <summary>
    /// Persisted category with an ordering Sequence.
    /// </summary>
    public class TemplateCategory : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private string _Name;

        /// <summary>
        /// Assigning null throws because Equals is called on the incoming value.
        /// </summary>
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (value.Equals(this._Name, StringComparison.Ordinal))
                    return;

                this._Name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        private int _Sequence;

        public int Sequence
        {
            get
            {
                return this._Sequence;
            }
            set
            {
                if (value == this._Sequence)
                    return;

                this._Sequence = value;
                this.OnPropertyChanged(nameof(this.Sequence));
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

        private CategoryRepository repo;

        public TemplateCategory()
        {
            repo = new CategoryRepository();
        }

        /// <summary>
        /// Insert stores only the name, so a new category's Sequence is whatever the repository
        /// assigns (its Id), taken back here so a later update keeps it. Updates write the Sequence.
        /// </summary>
        public void Save()
        {
            if (this.Id == 0)
            {
                repo.Insert(this.Name);
                this.Id = repo.GetMaxId();
                this.Sequence = this.Id;
            }
            else
            {
                repo.Update(this.Id, this.Name, this.Sequence);
            }
        }

        /// <summary>
        /// Section and template links are deleted before the category row, so no mapping is left
        /// referring to a deleted category.
        /// </summary>
        public void Delete()
        {
            var sectionRepo = new CategorySectionMappingRepository();
            sectionRepo.DeleteCategorySections(this.Id);
            foreach (var mapping in new TemplateCategoryMappingRepository().GetItems())
                if (mapping.CategoryId == this.Id) mapping.Delete();
            repo.DeleteItem(this.Id);
        }

        /// <summary>
        /// Swaps Sequence with the category nearest above, for example 5 and 4. It does nothing
        /// when none exists.
        /// Deleted rows leave gaps in the sequence, which the search steps over.
        /// </summary>
        public void MoveUp()
        {
            var upperRecord = repo.GetItems().LastOrDefault(x => x.Sequence < this.Sequence);
            if (upperRecord == null)
                return;
            upperRecord.Sequence = this.Sequence;
            upperRecord.Save();
            this.Sequence = this.Sequence - 1;
            this.Save();
        }

        /// <summary>
        /// Swaps with the category one step below, for example 5 and 6. It does nothing when none
        /// exists.
        /// </summary>
        public void MoveDown()
        {
            var lowerRecord = repo.GetItems().FirstOrDefault(x => x.Sequence > this.Sequence);
            if (lowerRecord == null)
                return;
            lowerRecord.Sequence = this.Sequence;
            lowerRecord.Save();
            this.Sequence = this.Sequence + 1;
            this.Save();
        }
    }
}
