/*
 * Contract giving forms an object's Guid, type name and readable identifier; Trip implements it.
 */
using System;

namespace obbeRa.Models.Interfaces
{
    public interface IFormsObjectContext
    {
        Guid ObjectRefId { get; }

        string AssociatedObjectType { get; }

        string ObjectId { get; }
    }
}
