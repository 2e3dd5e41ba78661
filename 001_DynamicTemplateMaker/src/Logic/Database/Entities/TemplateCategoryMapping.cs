/*
 * A persisted link between a template and a category, whose Sequence orders the categories within
 * that template. Save and Delete find the row by the CategoryId and TemplateId pair, so an object
 * carrying only those two values can update or delete the stored link. MoveUp and MoveDown swap
 * Sequence values with the adjacent link of the same template, saving the neighbour first and then
 * this one.
 */
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class TemplateCategoryMapping : BaseEntity, INotifyPropertyChanged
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

        private int _TemplateId;

        public int TemplateId
        {
            get
            {
                return this._TemplateId;
            }
            set
            {
                if (value == this._TemplateId)
                    return;

                this._TemplateId = value;
                this.OnPropertyChanged(nameof(this.TemplateId));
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

        private TemplateCategoryMappingRepository repo;

        public TemplateCategoryMapping()
        {
            repo = new TemplateCategoryMappingRepository();
        }

        /// <summary>
        /// If no row has this pair, it inserts and adopts the maximum Id. Otherwise it updates the
        /// found row by that row's Id and leaves this.Id as it was, which may be 0.
        /// </summary>
        public void Save()
        {
            var originalRecord = repo.GetItem(this.CategoryId, this.TemplateId);
            if (originalRecord == null)
            {
                repo.Insert(this.CategoryId, this.TemplateId, this.Sequence);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(originalRecord.Id, this.CategoryId, this.TemplateId, this.Sequence);
            }
        }

        public void Delete()
        {
            // Fills in a missing Id from the pair; with no match, DeleteItem is called with 0.
            if (this.Id == 0)
            {
                var originalRecord = repo.GetItem(this.CategoryId, this.TemplateId);
                if (originalRecord != null)
                    this.Id = originalRecord.Id;
            }
            repo.DeleteItem(this.Id);
        }

        /// <summary>
        /// Swaps positions with the same template's record one step above. For example, at Sequence
        /// 3 the neighbour at 2 becomes 3 and this becomes 2. Nothing happens at the top.
        /// </summary>
        public void MoveUp()
        {
            // Requires a link at exactly Sequence - 1, so with Sequences 1 and 3 the link at 3
            // cannot move up.
            var upperRecord = repo.GetTemplateCategories(this.TemplateId).FirstOrDefault(x => x.Sequence == this.Sequence - 1);
            if (upperRecord == null)
                return;
            upperRecord.Sequence = this.Sequence;
            // Both saves find their rows by pair, so neither depends on the Id of the object in
            // memory.
            upperRecord.Save();
            this.Sequence = this.Sequence - 1;
            this.Save();
        }

        /// <summary>
        /// For example, at Sequence 2 the neighbour at 3 becomes 2 and this link becomes 3. Nothing
        /// happens when no link sits at exactly Sequence + 1.
        /// </summary>
        public void MoveDown()
        {
            var lowerRecord = repo.GetTemplateCategories(this.TemplateId).FirstOrDefault(x => x.Sequence == this.Sequence + 1);
            if (lowerRecord == null)
                return;
            lowerRecord.Sequence = this.Sequence;
            lowerRecord.Save();
            this.Sequence = this.Sequence + 1;
            this.Save();
        }
    }
}
