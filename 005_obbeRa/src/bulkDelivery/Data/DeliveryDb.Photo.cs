/*
 * Reads photos that are not yet synced, marks photos synced in bulk by FileRefId, and inserts or
 * updates single photos. All table access happens under locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using obbeRa.Models.DataModel;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb
    {
        public List<Photo> GetUnsyncedPhotos ()
        {
            lock (locker)
            {
                return db.Table<Photo>().Where(p => p.Synced == false).ToList();
            }
        }

        public int MarkSyncedPhotos(List<Guid> idsToMark)
        {
            // The ids are written as quoted literals into one UPDATE ... IN clause. The return
            // value is the number of rows Execute reports as updated.
            var joinedIds = string.Join("', '", idsToMark);
            var queryString = new StringBuilder("UPDATE Photo SET Synced = '1' WHERE ");
            queryString.AppendFormat("FileRefId IN ('{0}')", joinedIds);

            lock (locker) {
                return db.Execute(queryString.ToString());
            }
        }

        public void SavePhoto(Photo photo)
        {
            lock (locker)
            {
                SavePhotoCore(photo);
            }
        }
        void SavePhotoCore(Photo photo)
        {
            // An ID of 0 means the photo is not stored yet, so it is inserted instead of updated.
            if (photo.ID != 0) {
                db.Update(photo);
            } else {
                db.Insert(photo); 
            }
        }
    }
}
