/*
 * Holds one category of symptoms as an observable collection, with a title showing a count, an
 * expanded flag that notifies bindings, and a static list shared by all groups.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;



namespace App1.Models
{
    public class SymptomGroup : ObservableCollection<Symptom>, INotifyPropertyChanged
    {
        #region Properties ---------------------------
        public string _id { get; set; }
        public string __v { get; set; }
        public string Category { get; set; }
        public IEnumerable<Symptom> Symptoms { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Uses SymptomCount, not the number of items; Category "Head" with SymptomCount 3 gives
        /// "Head (3)".
        /// </summary>
        public string CategoryWithItemCount
        {
            get { return string.Format("{0} ({1})", this.Category, this.SymptomCount); }
        }

        private bool _expanded;
        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                // Notifies only on a real change, and also for StateIcon because that value is
                // computed from Expanded.
                if (this._expanded != value)
                {
                    this._expanded = value;
                    OnPropertyChanged("Expanded");
                    OnPropertyChanged("StateIcon");
                }
            }
        }
        public string StateIcon
        {
            get
            {
                if (Expanded)
                {
                    return "expanded_grey.png";
                }
                else
                {
                    return "collapsed_grey.png";
                }
            }
        }

        /// <summary>
        /// Set on its own; nothing here keeps it in step with the items or Symptoms.
        /// </summary>
        public int SymptomCount { get; set; }
        public SymptomGroup(string category, bool expanded = true)
        {
            this.Category = category;
            // Goes through the setter, so the field (false by default) changes only when expanded
            // is true.
            this.Expanded = expanded;

        }
        #endregion

        private static ObservableCollection<SymptomGroup> _all { get; set; }
        public static ObservableCollection<SymptomGroup> All
        {
            get { return _all; }
            private set { _all = value; }
        }

        /// <summary>
        /// Creates the shared list once, so All is empty rather than null before any group is
        /// added.
        /// </summary>
        static SymptomGroup()
        {
            _all = new ObservableCollection<SymptomGroup>();


        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }




}
