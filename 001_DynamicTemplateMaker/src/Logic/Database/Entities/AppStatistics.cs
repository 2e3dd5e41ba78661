/*
 * A persisted usage-statistics record holding a count, a date stored as text and a decimal
 * completeness value, each raising PropertyChanged only when its value changes. Save inserts when
 * Id is 0 and then adopts the repository's maximum Id. Otherwise it updates the stored row from
 * the whole object. Delete removes the row by Id.
 */
namespace DynamicTemplateMaker.Logic.Database.Entities
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using DynamicTemplateMaker.Logic.Database.Repositories;
    using SQLite;

    public class AppStatistics : BaseEntity, INotifyPropertyChanged
    {
        [PrimaryKey]
        public int Id { get; set; }

        private int _ProposalCount;

        public int ProposalCount
        {
            get
            {
                return this._ProposalCount;
            }
            set
            {
                if (this._ProposalCount == value)
                    return;

                this._ProposalCount = value;
                this.OnPropertyChanged(nameof(this.ProposalCount));
            }
        }

        private string _LastUsageDate;

        public string LastUsageDate
        {
            get
            {
                return this._LastUsageDate;
            }
            set
            {
                // String == compares contents and accepts null on either side, so setting null
                // over null returns early with no event.
                if (this._LastUsageDate == value)
                    return;

                this._LastUsageDate = value;
                this.OnPropertyChanged(nameof(this.LastUsageDate));
            }
        }

        /// <summary>
        /// Decimal comparison is by value, so setting 0.50 over 0.5 counts as equal and raises
        /// nothing.
        /// </summary>
        private decimal _ProfileCompleteness;

        public decimal ProfileCompleteness
        {
            get
            {
                return this._ProfileCompleteness;
            }
            set
            {
                if (this._ProfileCompleteness == value)
                    return;

                this._ProfileCompleteness = value;
                this.OnPropertyChanged(nameof(this.ProfileCompleteness));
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
        /// Each instance builds its own repository in the constructor, and Save and Delete go
        /// through it.
        /// </summary>
        private AppStatisticsRepository repo;

        public AppStatistics()
        {
            repo = new AppStatisticsRepository();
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
    }
}
