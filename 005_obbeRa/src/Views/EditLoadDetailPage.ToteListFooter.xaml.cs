namespace obbeRa.Views {
    using global::Prism.Navigation;
    using global::Xamarin.CommunityToolkit.Extensions;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    public partial class EditLoadDetailPage : global::Xamarin.Forms.ContentPage, global::Prism.Navigation.IDestructible {
        
        /// <summary>
        /// Builds the tote list footer cell, a right-aligned label reading caption, ": ", total
        /// quantity, with each template load creating a new cell.
        /// </summary>
        private object LoadDataTemplate() {
            global::Xamarin.Forms.FormattedString totalText = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Label totalLabel = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.StackLayout layout = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.ViewCell cell = new global::Xamarin.Forms.ViewCell();
            // Gives each cell its own name scope so names inside one cell do not clash with other
            // cells.
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, new global::Xamarin.Forms.Internals.NameScope());

            layout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
            layout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
            layout.Margin = new global::Xamarin.Forms.Thickness(8D);

            global::Xamarin.Forms.Span captionSpan = new global::Xamarin.Forms.Span();
            global::Xamarin.CommunityToolkit.Extensions.TranslateExtension captionText = new global::Xamarin.CommunityToolkit.Extensions.TranslateExtension();
            captionText.Text = "EditLoadPage_TotalAmountLoadedLabelText";
            global::Xamarin.Forms.BindingBase captionBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)captionText).ProvideValue(null);
            captionSpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, captionBinding);
            // The span order fixes the text order: caption, then separator, then quantity.
            totalText.Spans.Add(captionSpan);

            global::Xamarin.Forms.Span separatorSpan = new global::Xamarin.Forms.Span();
            separatorSpan.Text = ": ";
            totalText.Spans.Add(separatorSpan);

            global::Xamarin.Forms.Span quantitySpan = new global::Xamarin.Forms.Span();
            global::Xamarin.Forms.Xaml.BindingExtension quantityBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension();
            // F1 keeps one decimal, so 12.35 shows as "12.4" and 7 as "7.0".
            quantityBindingExtension.StringFormat = "{0:F1}";
            quantityBindingExtension.Path = "TotalQuantityLoaded";
            global::Xamarin.Forms.BindingBase quantityBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)quantityBindingExtension).ProvideValue(null);
            quantitySpan.SetBinding(global::Xamarin.Forms.Span.TextProperty, quantityBinding);
            totalText.Spans.Add(quantitySpan);
            totalLabel.FormattedText = totalText;
            layout.Children.Add(totalLabel);
            cell.View = layout;
            return cell;
        }
    }
}
