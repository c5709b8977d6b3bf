/*
 * One lookup entry of a given type: stored value, description text and display order.
 */
using System;

namespace obbeRa.Models.ViewModels
{
    public class LookupViewModel
    {
        public string Type { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public int DisplaySequence { get; set; }
    }
}
