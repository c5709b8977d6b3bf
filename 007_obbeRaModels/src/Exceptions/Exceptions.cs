/*
 * Declares the app's exception types, each derived directly from Exception so that a handler can
 * catch one case without catching another. Most add no behaviour. Some only pass a message to the
 * base class. Others declare no constructor and carry their data in settable properties that the
 * thrower fills. The three substitution exceptions instead take product, compartment and message
 * in their constructor and expose get-only properties.
 */
using System;
using System.Collections.Generic;
using obbeRa.Models.DataModel;

namespace obbeRa.Models.Exceptions
{
    /// <summary>
    /// A page was navigated to without a parameter it needs.
    /// </summary>
    public class NavigationParameterException : Exception
    {
        public NavigationParameterException(string parameterName, string message) : base(message) { }
    }

    public class TokenProviderException : Exception
    {
        public TokenProviderException(string message) : base(message) { }
    }

    /// <summary>
    /// No constructor is declared, so only the parameterless one exists and Message is the
    /// framework's default text.
    /// </summary>
    public class SyncException : Exception { }

    public class WebServiceException : Exception
    {
        public WebServiceException(string message) : base(message) { }
    }

    public class BluetoothConnectionException : Exception
    {
        public BluetoothConnectionException(string message) : base(message) { }
    }

    public class MissingCompartmentException : Exception
    {
        public MissingCompartmentException(string message) : base(message) { }
    }

    public class IncompatibleProductException : Exception { }
    public class NoCompatibleInventoryException : Exception { }
    public class LegacyAssetException : Exception { }

    public class AssetOutOfServiceException : Exception
    {
        /// <summary>
        /// A settable property, so it stays null until the thrower assigns it after construction.
        /// </summary>
        public Asset Asset { get; set; }
    }

    public class NewAssetCreatedException : Exception
    {
        public Asset Asset { get; set; }
    }

    /// <summary>
    /// It has the same three properties as DifferentCompatibleItemException, but it is a separate
    /// type, so a catch clause can tell the two apart.
    /// </summary>
    public class DeliveredItemMismatchException : Exception
    {
        public Asset Asset { get; set; }
        public string NewItemId { get; set; }
        public string OldItemId { get; set; }
    }

    public class DifferentCompatibleItemException : Exception
    {
        public Asset Asset { get; set; }
        public string NewItemId { get; set; }
        public string OldItemId { get; set; }
    }

    /// <summary>
    /// Holds every asset involved in the duplicate; like any unassigned auto-property, the list is
    /// null unless the thrower sets it.
    /// </summary>
    public class DuplicateAssetException : Exception
    {
        public List<Asset> DuplicateAssets { get; set; }
    }

    public class SameAssetBarcodeException : Exception
    {
        public List<Asset> DuplicateAssets { get; set; }
    }

    /// <summary>
    /// A compartment holds another product than the one ordered; SubstituteProduct is that
    /// product (null when none can be offered). The three are caught apart, so none derives
    /// from another.
    /// </summary>
    public class SubstitutionBeforeDeliveryException : Exception
    {
        public SubstitutionBeforeDeliveryException(Inventory substituteProduct, string compartment, string message) : base(message)
        {
            SubstituteProduct = substituteProduct;
            Compartment = compartment;
        }

        public Inventory SubstituteProduct { get; }
        public string Compartment { get; }
    }

    public class SubstitutionAfterDeliveryException : Exception
    {
        public SubstitutionAfterDeliveryException(Inventory substituteProduct, string compartment, string message) : base(message)
        {
            SubstituteProduct = substituteProduct;
            Compartment = compartment;
        }

        public Inventory SubstituteProduct { get; }
        public string Compartment { get; }
    }

    public class SubstitutionWithExactProductException : Exception
    {
        /// <summary>
        /// Adds the compartments to choose from; the list is stored by reference, so later changes
        /// made through the thrower's list show through here.
        /// </summary>
        public SubstitutionWithExactProductException(Inventory substituteProduct, string compartment, List<string> availableCompartments, string message) : base(message)
        {
            SubstituteProduct = substituteProduct;
            Compartment = compartment;
            AvailableCompartments = availableCompartments;
        }

        public Inventory SubstituteProduct { get; }
        public string Compartment { get; }
        public List<string> AvailableCompartments { get; }
    }
}
