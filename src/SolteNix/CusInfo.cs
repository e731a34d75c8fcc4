/*
 * Holds one customer row for data binding. Only STA raises PropertyChanged, so a bound view
 * follows changes to STA but not later changes to the other properties.
 */
using System.ComponentModel;

namespace SolteNix
{
    public class CusInfo : INotifyPropertyChanged
    {
        private string _sta;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public int ID { get; set; }
        public string CN { get; set; }
        public string C { get; set; }
        public string N { get; set; }
        /// <summary>
        /// The fixed name "STA" must match the property name for bindings to update.
        /// </summary>
        public string STA { get => _sta; set { _sta = value; OnPropertyChanged("STA"); } }

        public int Row { get; set; }
    }
}
