using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace CalbeLia.Models
{
    /// <summary>
    /// A row of the computer list. ProtectedColors arrive later from a background task, so every
    /// member derived from them is raised again when they are set.
    /// </summary>
    public class ComputerListModel : INotifyPropertyChanged
    {
        private List<string> protectedColors;

        public event PropertyChangedEventHandler PropertyChanged;

        public ComputerModel Computer { get; set; }

        public List<string> ProtectedColors
        {
            get => protectedColors;
            set
            {
                protectedColors = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }

        public bool ProtectedColorsNotYetSet => ProtectedColors == null;
        public bool HasSingleProtectedLevel => ProtectedColors?.Count == 1;
        public bool HasMultipleProtectedLevels => ProtectedColors?.Count > 1;
        public Color ProtectedColor => ProtectedColors?.Count > 0 ? Color.FromHex(ProtectedColors[0]) : Color.Transparent;
    }
}
