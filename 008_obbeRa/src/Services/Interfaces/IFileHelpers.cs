/*
 * Declares one awaited operation that packages an object and uploads it under a parent id.
 */
using System;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
	public interface IFileHelpers
	{
		System.Threading.Tasks.Task<bool> PackageAndUploadFile(object data, Guid parentRefId, string fileNameWithExtension, string filedDescription);
	}
}
