/*
 * Serializes an object to JSON, zips it, and queues the zip as a base64 file-attachment message in
 * the local database. Two cache subfolders are used: "Logs" holds the JSON file, and the whole
 * folder is zipped into "Export". Each stage catches its own exceptions, logs them through
 * instrumentation, and returns false. A result of true means the message was saved to the queue,
 * not that any upload happened.
 */
using obbeRa.Models.DataModel;
using obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace obbeRa.Services
{
    public class FileHelpers : IFileHelpers
    {
        private readonly IDeliveryDb database;
        private readonly IAppSettings appSettings;
        private readonly IInstrumentation instrumentation;

        public FileHelpers(IDeliveryDb database, IAppSettings appSettings, IInstrumentation instrumentation)
        {
            this.database = database;
            this.appSettings = appSettings;
            this.instrumentation = instrumentation;
        }

        public async Task<bool> PackageAndUploadFile (object data, Guid parentRefId, string fileNameWithExtension, string filedDescription)
        {
            // The message's messageData is later cast to Dictionary<string, object>. If the
            // factory returns anything else, that cast throws and the method returns false.
            var fileMsg = solneRenMsg.CreateFileAttachmentsMessage(appSettings, "UploadFileAttachment");
            var tempLogExportFolder = Path.Combine(FileSystem.CacheDirectory, "Export");
            var tempLogsFolder = Path.Combine(FileSystem.CacheDirectory, "Logs");

            try
            {
                // Both folders are wiped recursively because CreateFromDirectory zips everything
                // in Logs, and a leftover file would end up in the archive.
                if (Directory.Exists(tempLogExportFolder))
                {
                    Directory.Delete(tempLogExportFolder, true);
                }
            }
            catch (Exception e)
            {
                this.instrumentation.Error("Couldn't create log export folder", e);
                return false;
            }

            try
            {
                if (Directory.Exists(tempLogsFolder))
                {
                    Directory.Delete(tempLogsFolder, true);
                }
            }
            catch (Exception e)
            {
                this.instrumentation.Error("Couldn't create log entry folder", e);
                return false;
            }
            // The inner JSON file takes the zip's base name, so "report.zip" holds "report.json".
            // The archive itself keeps fileNameWithExtension exactly as passed.
            var fileName = Path.GetFileNameWithoutExtension(fileNameWithExtension) + ".json";
            var exportZipFilePath = Path.Combine(tempLogExportFolder, fileNameWithExtension);

            try
            {
                // CreateFromDirectory throws IOException when the destination file already exists,
                // so any leftover archive is removed first.
                if (File.Exists(exportZipFilePath))
                {
                    File.Delete(exportZipFilePath);
                }
            }
            catch (Exception e)
            {
                this.instrumentation.Error($"Error deleting log export file {exportZipFilePath}", e);
                return false;
            }

            try
            {
                Directory.CreateDirectory(tempLogExportFolder);
                Directory.CreateDirectory(tempLogsFolder);

                await File.WriteAllTextAsync(Path.Combine(tempLogsFolder, fileName), JsonConvert.SerializeObject(data));
                ZipFile.CreateFromDirectory(tempLogsFolder, exportZipFilePath);
            }
            catch (Exception e)
            {
                this.instrumentation.Error("Error zipping up log file export", e);
                return false;
            }


            try
            {
                // The archive is read back and base64-encoded so it can travel inside the JSON
                // message body.
                var encodedFileContents = Convert.ToBase64String(await File.ReadAllBytesAsync(exportZipFilePath));

                ((Dictionary<string, object>)fileMsg.messageData).Add("FileData", encodedFileContents);
                ((Dictionary<string, object>)fileMsg.messageData).Add("ParentRefId", parentRefId);
                ((Dictionary<string, object>)fileMsg.messageData).Add("FileName", fileNameWithExtension);
                ((Dictionary<string, object>)fileMsg.messageData).Add("Description", filedDescription);

                // MsgType repeats the operation name given to the factory above.
                var requestJson = JsonConvert.SerializeObject(new TransportMessage() { msg = fileMsg });

                var queueMsg = new MessageQ()
                {
                    MsgData = requestJson,
                    MsgType = "UploadFileAttachment",
                };

                // The method succeeds once the row is saved. No network call is made here.
                this.database.SaveMessageQ(queueMsg);
                return true;
            }
            catch (Exception e)
            {
                this.instrumentation.Error("Error queuing log file for upload", e);
                return false;
            }
        }
    }
}
