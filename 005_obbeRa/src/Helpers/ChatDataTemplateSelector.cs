/*
 * Chooses the list cell for each chat message: incoming messages get IncomingViewCell and all
 * others get OutgoingViewCell. Both templates are built once and reused for every item.
 */
using obbeRa.Models.ViewModels;
using obbeRa.Views.ContentViews;
using Xamarin.Forms;

namespace obbeRa.Helpers
{
	public class ChatDataTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate incomingDataTemplate;
		private readonly DataTemplate outgoingDataTemplate;

		public ChatDataTemplateSelector()
		{
			incomingDataTemplate = new DataTemplate(typeof(IncomingViewCell));
			outgoingDataTemplate = new DataTemplate(typeof(OutgoingViewCell));
		}

		/// <summary>
		/// Items that are not ChatMessage get no template.
		/// </summary>
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			switch (item)
			{
				case ChatMessage t:
					return t.IsIncoming ? incomingDataTemplate : outgoingDataTemplate;

				default:
					return null;
			}
		}
	}
}
