// Stand-in for the sync server's FileAttachments opcodes and its entity-files web API: photos, attachments, signatures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace obbeRa.Server
{
    public static class FileHandler
    {
        public static void Register(Dictionary<string, Func<Call, JObject>> ops)
        {
            ops["UploadFileAttachments"] = c =>
            {
                var files = c.List("attachments").OfType<JObject>().ToList();
                foreach (var f in files)
                    AddFile(c.Store, Store.ToGuid(f["FileRefId"]) ?? Guid.NewGuid(), Store.ToGuid(f["ParentRefId"]) ?? throw new ServerError($"Attachment '{f["FileName"]}' has no parent"),
                        (string)f["ParentType"], (string)f["FileName"], (string)f["Description"], (string)f["FileData"], (string)f["category"]);
                return Call.Reply("count", files.Count);
            };
            ops["UploadFileAttachment"] = c =>
            {
                var file = AddFile(c.Store, Guid.NewGuid(), c.Id("ParentRefId"), null, c.Text("FileName"), c.Text("Description"), c.Text("FileData"));
                return Call.Reply("fileRefId", file["FileRefId"]);
            };
            ops["SaveDriverSignature"] = c =>
            {
                var data = c.Text("FileData");
                if (string.IsNullOrEmpty(data))
                    throw new ServerError("The signature is empty");
                Convert.FromBase64String(data);
                c.User["signatureImage"] = data;
                return Call.Reply("userRefId", c.User["UserRefId"]);
            };
        }

        /// <summary>
        /// Stores a file (base64 data) for its parent; a file sent again under the same id replaces the first.
        /// </summary>
        public static JObject AddFile(Store store, Guid fileRefId, Guid parentRefId, string parentType, string fileName, string description, string base64, string photoType = null)
        {
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrEmpty(base64))
                throw new ServerError("A file needs a name and its data");
            Convert.FromBase64String(base64);
            store.Files.OfType<JObject>().Where(f => Store.Same(f["FileRefId"], fileRefId)).ToList().ForEach(f => f.Remove());
            var file = new JObject
            {
                ["FileRefId"] = fileRefId, ["ParentRefId"] = parentRefId, ["ParentType"] = parentType, ["FileName"] = Path.GetFileName(fileName),
                ["Description"] = description, ["PhotoType"] = photoType, ["FileData"] = base64, ["Received"] = Store.Now()
            };
            store.Files.Add(file);
            return file;
        }

        /// <summary>
        /// The parent's files as the app's EntityFile reads them, each with the url it is served from.
        /// </summary>
        public static JArray FilesOf(Store store, string parentRefId, string root) => Call.Array(store.Files.OfType<JObject>().Where(f => Store.Same(f["ParentRefId"], parentRefId))
            .Select(f => new JObject
            {
                ["name"] = Path.GetFileNameWithoutExtension((string)f["FileName"]), ["description"] = f["Description"],
                ["type"] = Path.GetExtension((string)f["FileName"]).TrimStart('.'), ["fileUrl"] = $"{root}/WebApi/files/{f["FileRefId"]}"
            }));

        public static string MimeType(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }
    }
}
