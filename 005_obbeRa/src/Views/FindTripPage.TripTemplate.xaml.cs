/*
 * Builds, in code, the card shown for one trip: a two-column grid of caption-and-value pairs bound
 * to trip fields, plus a select button, all inside a styled frame. LoadTripTemplate lays out the
 * grid and calls CreateTripField for each pair. Caption and button texts are bindings made by
 * Translate, and styles are looked up by GetTemplateStyle. Value bindings resolve against the
 * item's binding context, while the button's command comes from the page's own binding context.
 */
#define xcDEBUG_METHODS_FOR_CLICK

using Syncfusion.ListView.XForms;
using obbeRa.Extensions;
using obbeRa.Models;
using obbeRa.Services;
using obbeRa.Views.ContentViews;
using MvvmHelpers;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace obbeRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindTripPage : ContentPage
    {
        private View LoadTripTemplate()
        {
            // Four auto-height rows: three rows of field pairs, then a fourth holding only the
            // select button in the right column.
            var grid = new Grid { RowSpacing = 8d, ColumnSpacing = 0d };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Children.Add takes column then row, so the trip code sits at column 0, row 0 and the
            // start time beside it at column 1, row 0.
            grid.Children.Add(CreateTripField("PretripSummaryPage_TripCodeLabelText", new Binding("tripCode")), 0, 0);
            // "{0:t}" shows only the short time of the scheduled start date, in the current
            // culture.
            grid.Children.Add(CreateTripField("FindTripPage_ScheduledStartTimeLabelText", new Binding("localScheduledStartDate", stringFormat: "{0:t}")), 1, 0);
            grid.Children.Add(CreateTripField("FindTripPage_PlannedForTruckLabelText", new Binding("truckTrailerDisplay")), 0, 1);
            grid.Children.Add(CreateTripField("FindTripPage_AssignedToLabelText", new Binding("assignedTo")), 1, 1);
            grid.Children.Add(CreateTripField("FindTripPage_DepotLabelText", new Binding("depotName")), 0, 2);
            grid.Children.Add(CreateTripField("FindTripPage_StopCountLabelText", new Binding("stopCount")), 1, 2);

            var selectButton = new Button
            {
                Margin = new Thickness(4d),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Style = GetTemplateStyle("smallSecondaryButtonStyle")
            };
            selectButton.SetBinding(Button.TextProperty, Translate("Global_Select"));
            // The source is the page itself, so the command resolves against the page's binding
            // context rather than the trip item this card is bound to.
            selectButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.TripSelectedCommand", source: this));
            // The path "." passes the card's whole binding context, the trip item, as the command
            // parameter.
            selectButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(selectButton, 1, 3);

            var card = new Frame
            {
                Style = GetTemplateStyle("FrameCardStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8d),
                Content = grid
            };
            // As a dynamic resource, the background follows later changes to
            // "DefaultBackgroundColor" instead of being read once.
            card.SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultBackgroundColor");
            return card;
        }

        private View CreateTripField(string captionKey, BindingBase valueBinding)
        {
            var caption = new Label
            {
                Style = GetTemplateStyle("verySmallLabel"),
                TextTransform = TextTransform.Uppercase
            };
            caption.SetBinding(Label.TextProperty, Translate(captionKey));

            var value = new Label { Style = GetTemplateStyle("smallHeaderLabel") };
            value.SetBinding(Label.TextProperty, valueBinding);

            var field = new StackLayout { Spacing = 0d };
            field.Children.Add(caption);
            field.Children.Add(value);
            return field;
        }

        private static BindingBase Translate(string key)
        {
            // The cast lets ProvideValue return a BindingBase that SetBinding accepts; the service
            // provider passed is null.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private Style GetTemplateStyle(string key)
        {
            // Page resources are searched before application resources, so a page style overrides
            // an app style with the same key. A missing key or a non-Style value yields null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as Style;
            return null;
        }
    }
}
