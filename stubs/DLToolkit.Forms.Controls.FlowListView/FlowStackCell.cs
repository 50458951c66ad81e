// Stands in for DLToolkit.Forms.Controls.FlowStackCell: the layout a FlowListView column template starts with.
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowStackCell : StackLayout
    {
    }
}
