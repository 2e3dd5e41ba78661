/*
 * A persisted named draft with text content. Save inserts when Id is 0, naming the draft
 * "Untitled" if its name is null or empty, and then adopts the repository's maximum Id. Otherwise
 * it updates name and content by Id. Delete removes the row by Id.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class Draft : BaseEntity, INotifyPropertyChanged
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
                // Equals is called on the incoming value, so this setter must be given a non-null
                // string; the same holds for Content.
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

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private DraftRepository repo;

        public Draft()
        {
            repo = new DraftRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                // The default goes through the setter, so PropertyChanged fires for Name before
                // the insert.
                if (string.IsNullOrEmpty(this.Name))
                    this.Name = "Untitled";
                // Content is passed as it is, null included.
                repo.Insert(this.Name, this.Content);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this.Id, this.Name, this.Content);
            }
        }

        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }
    }
}
