/*
 * A persisted purchase record holding order, package and product identifiers, a state code, a
 * token, a checksum, and the purchase time both as text and as a number. Each property raises
 * PropertyChanged. Save inserts the whole object when Id is 0 and then adopts the repository's
 * maximum Id; otherwise it updates the whole object. Delete removes by Id.
 */
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using Newtonsoft.Json;
    using SQLite;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class PurchaseItem : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private string _OrderId;
        private string _PackageName;
        private string _ProductId;
        private int _PurchaseState;
        private string _PurchaseToken;
        private string _Checksum;
        private string _PurchaseTime;
        private long _PurchaseTimeLong;

        public string OrderId
        {
            get
            {
                return this._OrderId;
            }
            // This setter has no equality check, and neither do PackageName, ProductId,
            // PurchaseToken and Checksum, so every set raises PropertyChanged even when the value
            // is unchanged.
            set
            {
                this._OrderId = value;
                this.OnPropertyChanged(nameof(this.OrderId));
            }
        }

        public string PackageName
        {
            get
            {
                return this._PackageName;
            }
            set
            {
                this._PackageName = value;
                this.OnPropertyChanged(nameof(this.PackageName));
            }
        }

        public string ProductId
        {
            get
            {
                return this._ProductId;
            }
            set
            {
                this._ProductId = value;
                this.OnPropertyChanged(nameof(this.ProductId));
            }
        }

        public int PurchaseState
        {
            get
            {
                return this._PurchaseState;
            }
            set
            {
                // Only PurchaseState, PurchaseTime and PurchaseTimeLong skip unchanged values, so
                // setting state 1 over 1 raises nothing.
                if (value == this._PurchaseState)
                    return;

                this._PurchaseState = value;
                this.OnPropertyChanged(nameof(this.PurchaseState));
            }
        }

        public string PurchaseToken
        {
            get
            {
                return this._PurchaseToken;
            }
            set
            {
                this._PurchaseToken = value;
                this.OnPropertyChanged(nameof(this.PurchaseToken));
            }
        }

        public string Checksum
        {
            get
            {
                return this._Checksum;
            }
            set
            {
                this._Checksum = value;
                this.OnPropertyChanged(nameof(this.Checksum));
            }
        }

        public string PurchaseTime
        {
            get
            {
                return this._PurchaseTime;
            }
            set
            {
                // String == compares contents and accepts null on either side.
                if (value == this._PurchaseTime)
                    return;

                this._PurchaseTime = value;
                this.OnPropertyChanged(nameof(this.PurchaseTime));
            }
        }

        /// <summary>
        /// Nothing here ties this value to PurchaseTime; setting one leaves the other as it was, so
        /// each is set on its own.
        /// </summary>
        public long PurchaseTimeLong
        {
            get
            {
                return this._PurchaseTimeLong;
            }
            set
            {
                if (value == this._PurchaseTimeLong)
                    return;

                this._PurchaseTimeLong = value;
                this.OnPropertyChanged(nameof(this.PurchaseTimeLong));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local keeps the null check and the call on the same handler
        /// list, even if subscribers change in between.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private PurchaseItemRepository repo;

        public PurchaseItem()
        {
            repo = new PurchaseItemRepository();
        }

        /// <summary>
        /// An Id of 0 selects insert; any other Id, including one never stored, selects update.
        /// </summary>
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

        /// <summary>
        /// Uses Id alone, so an item that was never saved passes 0.
        /// </summary>
        public void Delete()
        {
            repo.DeleteItem(this.Id);
        }
    }
}
