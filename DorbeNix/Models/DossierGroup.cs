using System.Collections.ObjectModel;

namespace DorbeNix.Models
{
    /// <summary>
    /// A titled group of dossiers in the search results.
    /// </summary>
    public class DossierGroup : ObservableCollection<Dossier>
    {
        public string LongName { get; set; }
    }
}
