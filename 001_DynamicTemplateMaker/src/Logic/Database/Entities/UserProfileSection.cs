/*
 * A persisted profile field stored as a field name and a value. Save inserts or updates the whole
 * object depending on whether Id is 0. RefreshValue syncs this object with the stored row for its
 * FieldName and creates that row when none exists.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class UserProfileSection : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private string _FieldName;

        public string FieldName
        {
            get
            {
                return this._FieldName;
            }
            set
            {
                // FieldName must be non-null, since Equals is called on the incoming value.
                if (value.Equals(this._FieldName, StringComparison.Ordinal))
                    return;

                this._FieldName = value;
                this.OnPropertyChanged(nameof(this.FieldName));
            }
        }

        private string _Value;

        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                // Unlike FieldName, Value accepts null: null over null returns early, and null
                // over text stores null and raises PropertyChanged.
                if (value == null && this._Value == null)
                    return;

                if (value != null && value.Equals(this._Value, StringComparison.Ordinal))
                    return;

                this._Value = value;
                this.OnPropertyChanged(nameof(this.Value));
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

        private UserProfileSectionRepository repo;

        public UserProfileSection()
        {
            repo = new UserProfileSectionRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                repo.Insert(this);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this);
            }
        }

        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }

        /// <summary>
        /// FieldName must be set before this call, because it drives the lookup.
        /// </summary>
        public void RefreshValue()
        {
            // FieldName is the lookup key here, so the stored row found for it supplies both Id
            // and Value.
            var current = repo.GetItemByFieldName(this.FieldName);
            if (current != null)
            {
                Id = current.Id;
                // Goes through the setter, so listeners hear of it only when the stored value
                // differs.
                Value = current.Value;
            }
            else
            {
                // The new row's Id is taken, so a later Save updates it instead of inserting again.
                repo.Insert(this);
                Id = repo.GetMaxId();
            }
        }
    }
}
