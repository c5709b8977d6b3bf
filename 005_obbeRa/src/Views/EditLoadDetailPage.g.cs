namespace obbeRa.Views {
    using global::Prism.Navigation;
    using global::Xamarin.CommunityToolkit.Extensions;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    public partial class EditLoadDetailPage : global::Xamarin.Forms.ContentPage, global::Prism.Navigation.IDestructible {
        
        private object LoadDataTemplate() {
            global::Xamarin.Forms.FormattedString @__Xamarin_Forms_FormattedString1 = new global::Xamarin.Forms.FormattedString();
            global::Xamarin.Forms.Label @__Xamarin_Forms_Label1 = new global::Xamarin.Forms.Label();
            global::Xamarin.Forms.StackLayout @__Xamarin_Forms_StackLayout1 = new global::Xamarin.Forms.StackLayout();
            global::Xamarin.Forms.ViewCell @__Xamarin_Forms_ViewCell1 = new global::Xamarin.Forms.ViewCell();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(@__Xamarin_Forms_ViewCell1, new global::Xamarin.Forms.Internals.NameScope());

            @__Xamarin_Forms_StackLayout1.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
            @__Xamarin_Forms_StackLayout1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
            @__Xamarin_Forms_StackLayout1.Margin = new global::Xamarin.Forms.Thickness(8D);

            global::Xamarin.Forms.Span @__Xamarin_Forms_Span1 = new global::Xamarin.Forms.Span();
            global::Xamarin.CommunityToolkit.Extensions.TranslateExtension @__Xamarin_CommunityToolkit_Extensions_TranslateExtension1 = new global::Xamarin.CommunityToolkit.Extensions.TranslateExtension();
            @__Xamarin_CommunityToolkit_Extensions_TranslateExtension1.Text = "EditLoadPage_TotalAmountLoadedLabelText";
            global::Xamarin.Forms.BindingBase __bindingBase3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)@__Xamarin_CommunityToolkit_Extensions_TranslateExtension1).ProvideValue(null);
            @__Xamarin_Forms_Span1.SetBinding(global::Xamarin.Forms.Span.TextProperty, __bindingBase3);
            @__Xamarin_Forms_FormattedString1.Spans.Add(@__Xamarin_Forms_Span1);

            global::Xamarin.Forms.Span @__Xamarin_Forms_Span2 = new global::Xamarin.Forms.Span();
            @__Xamarin_Forms_Span2.Text = ": ";
            @__Xamarin_Forms_FormattedString1.Spans.Add(@__Xamarin_Forms_Span2);

            global::Xamarin.Forms.Span @__Xamarin_Forms_Span3 = new global::Xamarin.Forms.Span();
            global::Xamarin.Forms.Xaml.BindingExtension __BindingExtension_4 = new global::Xamarin.Forms.Xaml.BindingExtension();
            __BindingExtension_4.StringFormat = "{0:F1}";
            __BindingExtension_4.Path = "TotalQuantityLoaded";
            global::Xamarin.Forms.BindingBase __bindingBase4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__BindingExtension_4).ProvideValue(null);
            @__Xamarin_Forms_Span3.SetBinding(global::Xamarin.Forms.Span.TextProperty, __bindingBase4);
            @__Xamarin_Forms_FormattedString1.Spans.Add(@__Xamarin_Forms_Span3);
            @__Xamarin_Forms_Label1.FormattedText = @__Xamarin_Forms_FormattedString1;
            @__Xamarin_Forms_StackLayout1.Children.Add(@__Xamarin_Forms_Label1);
            @__Xamarin_Forms_ViewCell1.View = @__Xamarin_Forms_StackLayout1;
            return @__Xamarin_Forms_ViewCell1;
        }
    }
}
