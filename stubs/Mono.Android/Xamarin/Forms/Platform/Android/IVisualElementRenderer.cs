// Stands in for Xamarin.Forms.Platform.Android's IVisualElementRenderer: what renders a Forms element.
namespace Xamarin.Forms.Platform.Android
{
  public interface IVisualElementRenderer : IRegisterable
  {
    VisualElement Element { get; }

    void SetElement(VisualElement element);
  }
}
