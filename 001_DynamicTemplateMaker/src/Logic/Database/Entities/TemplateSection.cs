/*
 * A persisted template section with a name, text content and a Sequence that orders all sections.
 * Insert is given only the name and content, while updates also write the Sequence. MoveUp and
 * MoveDown move the section past its nearest neighbour by Sequence, saving the neighbour first.
 * Delete removes the section's category links before removing the row.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class TemplateSection : BaseEntity, INotifyPropertyChanged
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
                // Name and Content must be non-null, since Equals is called on the incoming value.
                if (value.Equals(this._Name, StringComparison.Ordinal))
                    return;

                this._Name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        private string _Content;

        public string Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                if (value.Equals(this._Content, StringComparison.Ordinal))
                    return;

                this._Content = value;
                this.OnPropertyChanged(nameof(this.Content));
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

        private TemplateSectionRepository repo;

        public TemplateSection()
        {
            repo = new TemplateSectionRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                repo.Insert(this.Name, this.Content);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this.Id, this.Name, this.Content, this.Sequence);
            }
        }

        /// <summary>
        /// Its links to section types go with it, so no mapping is left referring to it.
        /// </summary>
        public void Delete()
        {
            // Reads every mapping and deletes, one row at a time, those whose SectionId is this
            // section's Id.
            foreach (var mapping in new CategorySectionMappingRepository().GetItems())
                if (mapping.SectionId == this.Id) mapping.Delete();
            repo.DeleteItem(this.Id);
        }

        /// <summary>
        /// Swaps Sequence with the section nearest above, for example 4 and 3. It returns
        /// early at the top.
        /// Deleted rows leave gaps in the sequence, which the search steps over.
        /// </summary>
        public void MoveUp()
        {
            // LastOrDefault takes the last match in the order GetItems returns, so it is the
            // nearest row only if that order is by ascending Sequence.
            var upperRecord = repo.GetItems().LastOrDefault(x => x.Sequence < this.Sequence);
            if (upperRecord == null)
                return;
            upperRecord.Sequence = this.Sequence;
            upperRecord.Save();
            // This row moves by exactly one, not to the neighbour's old value: with rows at 2 and
            // 5, moving 5 up gives the neighbour 5 and this row 4.
            this.Sequence = this.Sequence - 1;
            this.Save();
        }

        public void MoveDown()
        {
            // Takes the first higher row in list order; with rows at 3 and 6, moving 3 down gives
            // the neighbour 3 and this row 4.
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
