/*
 * A persisted app-data record holding an integer key, several string fields and a verification
 * flag, each raising PropertyChanged when its value changes. Each instance creates its own
 * repository. Save picks insert or update by whether Id is still 0, and after an insert it reads
 * the Id back as the repository's maximum. Delete removes the row with the current Id.
 */
using System;
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class AppData : BaseEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// An Id of 0 marks a record not yet inserted, and Save relies on that.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        private string _AuthToken;

        public string AuthToken
        {
            get
            {
                return this._AuthToken;
            }
            set
            {
                // A null value never counts as equal, so setting null stores it and raises
                // PropertyChanged even when the field is already null. A non-null value that is
                // equal by ordinal comparison, such as "abc" over "abc", returns early with no
                // event.
                if (value != null && value.Equals(this._AuthToken, StringComparison.Ordinal))
                    return;

                this._AuthToken = value;
                this.OnPropertyChanged(nameof(this.AuthToken));
            }
        }

        private string _ProviderKey;

        public string ProviderKey
        {
            get
            {
                return this._ProviderKey;
            }
            set
            {
                if (value != null && value.Equals(this._ProviderKey, StringComparison.Ordinal))
                    return;

                this._ProviderKey = value;
                this.OnPropertyChanged(nameof(this.ProviderKey));
            }
        }

        private string _Provider;

        public string Provider
        {
            get
            {
                return this._Provider;
            }
            set
            {
                if (value != null && value.Equals(this._Provider, StringComparison.Ordinal))
                    return;

                this._Provider = value;
                this.OnPropertyChanged(nameof(this.Provider));
            }
        }

        private string _Name;

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (value != null && value.Equals(this._Name, StringComparison.Ordinal))
                    return;

                this._Name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        private string _Code;

        public string Code
        {
            get
            {
                return this._Code;
            }
            set
            {
                if (value != null && value.Equals(this._Code, StringComparison.Ordinal))
                    return;

                this._Code = value;
                this.OnPropertyChanged(nameof(this.Code));
            }
        }
        private string _Email;

        public string Email
        {
            get
            {
                return this._Email;
            }
            set
            {
                if (value != null && value.Equals(this._Email, StringComparison.Ordinal))
                    return;

                this._Email = value;
                this.OnPropertyChanged(nameof(this.Email));
            }
        }

        private bool _IsVerified;
        public bool IsVerified
        {
            get
            {
                return this._IsVerified;
            }
            set
            {
                if (this._IsVerified == value)
                    return;

                this._IsVerified = value;
                this.OnPropertyChanged(nameof(this.IsVerified));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate into a local first, so a handler removed between the null check and
        /// the call cannot make the call fail.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created in the constructor, so every AppData, including one made only to hold a query
        /// result, builds its own repository object.
        /// </summary>
        private AppDataRepository repo;
        public AppData()
        {
            repo = new AppDataRepository();
        }

        public void Save()
        {
            // New record: after the insert, the repository's highest Id becomes this record's Id,
            // which is this row's Id only if it was the most recent insert.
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

        /// <summary>
        /// With Id still 0 this passes 0 to DeleteItem, so Save must come first for the row's Id to
        /// be known.
        /// </summary>
        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }
    }
}
