/*
 * A persisted name-value pair with a validity date, whose setters raise PropertyChanged only on a
 * change and compare strings case-insensitively. Save inserts or updates only the name and value,
 * so ValidTill stays on the object alone. Inserts adopt the repository's maximum Id, and Delete
 * removes by Id.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class NameValueData : BaseEntity, INotifyPropertyChanged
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
                // With OrdinalIgnoreCase, setting "Total" over "total" returns early, so the
                // stored casing stays "total" and no event fires. A null value cannot be given
                // here, since Equals is called on it.
                if (value.Equals(this._FieldName, StringComparison.OrdinalIgnoreCase))
                    return;

                this._FieldName = value;
                this.OnPropertyChanged(nameof(this.FieldName));
            }
        }

        private string _FieldValue;

        public string FieldValue
        {
            get
            {
                return this._FieldValue;
            }
            set
            {
                if (value.Equals(this._FieldValue, StringComparison.OrdinalIgnoreCase))
                    return;

                this._FieldValue = value;
                this.OnPropertyChanged(nameof(this.FieldValue));
            }
        }

        private DateTime _ValidTill;

        public DateTime ValidTill
        {
            get
            {
                return this._ValidTill;
            }
            set
            {
                // DateTime.Equals compares ticks only, so two values with the same ticks but a
                // different Kind count as equal.
                if (value.Equals(this._ValidTill))
                    return;

                this._ValidTill = value;
                this.OnPropertyChanged(nameof(this.ValidTill));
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

        /// <summary>
        /// Constructed per instance, and Save and Delete both use it.
        /// </summary>
        private NameValueRepository repo;

        public NameValueData()
        {
            repo = new NameValueRepository();
        }

        public void Save()
        {
            if (this.Id == 0)
            {
                repo.Insert(this.FieldName, this.FieldValue);
                this.Id = repo.GetMaxId();
            }
            else
            {
                repo.Update(this.Id, this.FieldName, this.FieldValue);
            }
        }

        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }
    }
}
