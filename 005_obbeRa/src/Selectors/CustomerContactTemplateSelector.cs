/*
 * Picks the row template for a customer contact list: a CustomerContact that has an ID gets
 * ContactTemplate, and every other item gets EmailTemplate.
 */
using obbeRa.Models.DataModel;
using Xamarin.Forms;

namespace obbeRa.Selectors
{
    public class CustomerContactTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ContactTemplate { get; set; }
        public DataTemplate EmailTemplate { get; set; }
        public CustomerContactTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var model = item as CustomerContact;

            if (model != null)
            {
                // A contact without an ID is handled the same way as any item that is not a
                // CustomerContact, and both fall back to EmailTemplate.
                if (!model.ID.HasValue)
                {
                    return EmailTemplate;
                }
                return ContactTemplate;
            }
            return EmailTemplate;
        }
    }
}
