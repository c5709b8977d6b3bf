/*
 * Describes a product blend in which FromItem plus AddItem gives BecomesItem, each held as a
 * bindable Item.
 */
using Prism.Mvvm;
using obbeRa.Models.DataModel;
namespace obbeRa.Models.ViewModels
{
	public class ProductBlendViewModel : BindableBase
	{
		public ProductBlendViewModel()
		{
		}

		Item _fromItem;
		public Item FromItem
		{
			get => _fromItem;
			set => SetProperty(ref _fromItem, value);
		}

		Item _addItem;
		public Item AddItem
		{
			get => _addItem;
			set => SetProperty(ref _addItem, value);
		}

		Item _becomesItem;
		public Item BecomesItem
		{
			get => _becomesItem;
			set => SetProperty(ref _becomesItem, value);
		}

		public override string ToString()
		{
			// Produces three lines: the first is tab-indented and the next two start with "+ " and
			// "= ". All three items must be non-null, or reading Description throws.
			return "\t" + FromItem.Description + "\n" + "+ " + AddItem.Description + "\n" + "= " + BecomesItem.Description + "\n";
		}

	}
}
