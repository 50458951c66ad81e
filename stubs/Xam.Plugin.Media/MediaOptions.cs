// Stands in for the option types of Plugin.Media.Abstractions (Xam.Plugin.Media) that the project sets.
namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Only Medium exists here; the library also has Small, Large, Full and others.
    /// </summary>
    public enum PhotoSize
    {
        Medium
    }

    public enum MediaPickerModalPresentationStyle
    {
        OverFullScreen
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public bool SaveToAlbum { get; set; }

        public string Directory { get; set; }

        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }
}
