// Stands in for DLToolkit.Forms.Controls.FlowListView: a list of items drawn from a column template; here one
// item a row, as a plain ListView, so the device shows and taps it as any list.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView),
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).ItemsSource = (IList)newValue);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView),
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).WrapColumnTemplate((DataTemplate)newValue));

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        public FlowListView()
        {
            ItemTapped += (sender, e) => FlowItemTappedCommand?.Execute(e.Item);
        }

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        /// <summary>
        /// Runs with the item tapped.
        /// </summary>
        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        public int FlowColumnCount { get; set; }

        public double FlowColumnMinWidth { get; set; }

        public bool FlowUseAbsoluteLayoutInternally { get; set; }

        /// <summary>
        /// Each row is a cell holding the column template's view.
        /// </summary>
        private void WrapColumnTemplate(DataTemplate columnTemplate)
        {
            ItemTemplate = new DataTemplate(() => new ViewCell { View = (View)columnTemplate.CreateContent() });
        }
    }
}
