/*
 * Pairs a completed mobile form with the object it was filled in for and the time it was
 * completed. It exposes a title-cased type label and a date label formatted from resources.
 */
using System;
using obbeRa.Models.Interfaces;
using solneRen.MobileForms.Models;
using Humanizer;
using Xamarin.CommunityToolkit.Helpers;
using obbeRa.Models.Resources;

namespace obbeRa.Models.ViewModels
{
    public class CompletedFormViewModel
    {
        public CompletedFormViewModel()
        {
        }

        public IFormsObjectContext FormObject { get; set; }

        /// <summary>
        /// Throws if FormObject is null. Humanizer splits the type name into words, then
        /// title-cases them.
        /// </summary>
        public string FormObjectType => FormObject.AssociatedObjectType.Humanize().Transform(To.TitleCase);

        public MobileForm CompletedForm { get; set; }

        public DateTimeOffset CompletedOn { get; set; }

        public Xamarin.CommunityToolkit.Helpers.LocalizedString CompletedOnString
        {
            get
            {
                return new LocalizedString(() => CompletedOn.ToString(AppResources.ReceiptContext_DateFormat));
            }
        }
    }
}
