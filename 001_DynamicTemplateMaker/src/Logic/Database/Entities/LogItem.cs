/*
 * A persisted log entry holding one text field. Save inserts when Id is 0 and adopts the
 * repository's maximum Id; otherwise it updates the content by Id. Delete removes the row by Id.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class LogItem : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private string _Content;

        public string Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                // The incoming value must be non-null, because Equals is called on it.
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

        private LogItemRepository repo;

        public LogItem()
        {
            repo = new LogItemRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                // Only inserts get this placeholder, set through the setter so listeners see it;
                // an update writes Content unchanged, even when empty.
                if (string.IsNullOrEmpty(this.Content))
                    this.Content = ".. Log content empty ...";
                repo.Insert(this.Content);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this.Id, this.Content);
            }
        }

        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }
    }
}
