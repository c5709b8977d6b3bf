/*
 * Declares completion and rejection checks for a load, each returning a string.
 */
using System;

namespace obbeRa.Services.Interfaces
{
    public interface IStopValidator
    {
        string ValidateForCompletion(Guid loadRefId);
        string ValidateForRejection(Guid loadRefId);
    }
}
