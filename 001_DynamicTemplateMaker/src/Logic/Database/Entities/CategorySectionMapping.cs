/*
 * A persisted link between a category and a section, whose Sequence gives the section's position
 * within that category. Save and Delete find the row by the CategoryId and SectionId pair rather
 * than by Id, so a mapping built from just those two values can update or remove an existing link.
 * MoveUp and MoveDown reorder by exchanging Sequence values with the neighbouring link of the same
 * category, saving both rows.
 */
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class CategorySectionMapping : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private int _CategoryId;

        public int CategoryId
        {
            get
            {
                return this._CategoryId;
            }
            set
            {
                if (value == this._CategoryId)
                    return;

                this._CategoryId = value;
                this.OnPropertyChanged(nameof(this.CategoryId));
            }
        }

        private int _SectionId;

        public int SectionId
        {
            get
            {
                return this._SectionId;
            }
            set
            {
                if (value == this._SectionId)
                    return;

                this._SectionId = value;
                this.OnPropertyChanged(nameof(this.SectionId));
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

        private CategorySectionMappingRepository repo;

        public CategorySectionMapping()
        {
            repo = new CategorySectionMappingRepository();
        }

        /// <summary>
        /// Looks up the stored row by the pair first. If none exists, it inserts and takes the
        /// maximum Id. Otherwise it updates the found row by that row's Id and leaves this.Id
        /// unchanged, so an object built with Id 0 still has 0 after the update.
        /// </summary>
        public void Save()
        {
            var originalRecord = repo.GetItem(this.CategoryId, this.SectionId);
            if (originalRecord == null)
            {
                repo.Insert(this.CategoryId, this.SectionId, this.Sequence);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(originalRecord.Id, this.CategoryId, this.SectionId, this.Sequence);
            }
        }

        public void Delete()
        {
            // An Id of 0 is resolved from the pair; if no row matches, DeleteItem receives 0.
            if (this.Id == 0)
            {
                var originalRecord = repo.GetItem(this.CategoryId, this.SectionId);
                if (originalRecord != null)
                    this.Id = originalRecord.Id;
            }
            repo.DeleteItem(this.Id);
        }

        /// <summary>
        /// Exchanges Sequence with the same category's record one step above, for example 2 and 1.
        /// The neighbour is saved before this record.
        /// </summary>
        public void MoveUp()
        {
            // Only a row exactly one lower counts, so with Sequences 1 and 3 the row at 3 stays
            // where it is.
            var upperRecord = repo.GetCategorySections(this.CategoryId).FirstOrDefault(x => x.Sequence == this.Sequence - 1);
            if (upperRecord == null)
                return;
            upperRecord.Sequence = this.Sequence;
            upperRecord.Save();
            // Save finds this row by its pair, so the update works even when this object's Id is
            // 0.
            this.Sequence = this.Sequence - 1;
            this.Save();
        }

        /// <summary>
        /// Exchanges Sequence with the same category's record one step below, for example 2 and 3.
        /// It does nothing at the end.
        /// </summary>
        public void MoveDown()
        {
            // Same exact-neighbour test as MoveUp: with Sequences 2 and 4, the row at 2 does not
            // move.
            var lowerRecord = repo.GetCategorySections(this.CategoryId).FirstOrDefault(x => x.Sequence == this.Sequence + 1);
            if (lowerRecord == null)
                return;
            lowerRecord.Sequence = this.Sequence;
            lowerRecord.Save();
            this.Sequence = this.Sequence + 1;
            this.Save();
        }
    }
}
