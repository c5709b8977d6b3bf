/*
 * Leads the driver through choosing one product blend from a list of candidates using dialogs, and
 * audits each answer against the current trip. An optional confirmation comes first. Several
 * blends are then offered as an action sheet, while a single blend is taken as is, with an
 * optional alert. A decline, a cancel or an empty list returns null.
 */
using Acr.UserDialogs;
using obbeRa.Models.ViewModels;
using obbeRa.Resources;
using obbeRa.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace obbeRa.Services
{
    public class BlenderUIHelper : IBlenderUIHelper
    {
        private readonly IProductBlender blender;
        private readonly IUserDialogs userDialogs;
        private readonly IDeliveryDb db;
        private readonly IAppSettings appSettings;

        public BlenderUIHelper(
            IProductBlender blender,
            IUserDialogs userDialogs,
            IDeliveryDb db,
            IAppSettings appSettings)
        {
            this.blender = blender;
            this.userDialogs = userDialogs;
            this.db = db;
            this.appSettings = appSettings;
        }

        public async Task<ProductBlendViewModel> SelectProductBlend(IEnumerable<ProductBlendViewModel> possibleBlends, string initialPrompt = null, string singlePrompt = null)
        {
            var finalProducts = new List<string>();
            // An empty list returns null before any dialog appears. possibleBlends is enumerated
            // several times, so a lazily built sequence is re-evaluated each time.
            if (!possibleBlends.Any())
            {
                return null;
            }

            // Each blend's ToString serves as both the action-sheet label and the key that maps
            // the choice back, so blends with identical text resolve to the first.
            finalProducts = possibleBlends.ToList().ConvertAll(b => b.ToString());

            if (!string.IsNullOrEmpty(initialPrompt))
            {
                // Shown only when initialPrompt is given; the answer is audited first, and a No
                // returns null without showing any blend list.
                var confirmBlending = await userDialogs.ConfirmAsync(initialPrompt, AppResources.StopListPage_AddLoad_BlendConfirmTitle, AppResources.BlenderUIHelper_PickBlend, AppResources.Global_Cancel);
                db.CreateAuditRecord($"Driver answered '{(confirmBlending ? "Yes" : "No:")}' when asked to confirm they wanted to pick a blend", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                if (!confirmBlending)
                {
                    return null;
                }
            }

            if (finalProducts.Count() > 1)
            {
                var blendedProduct = await userDialogs.ActionSheetAsync(
                    AppResources.BlenderUIHelper_PickBlendingRecipe, AppResources.Global_Cancel, null, null, finalProducts.ToArray()
                );
                // Cancel is detected by comparing the returned text with the cancel button's
                // label.
                if (blendedProduct == AppResources.Global_Cancel)
                {
                    this.db.CreateAuditRecord("Driver canceled picking blend", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                    return null;
                }
                else
                {
                    db.CreateAuditRecord($"Driver selected blending recipe '{blendedProduct}'", AppConstants.g_AUDITTYPE_DRIVER_RESPONSE, Models.DataModel.Audit.LogLevel.Info, appSettings.TripRefId, "Trip");
                }

                // If the returned text matches no blend, FirstOrDefault yields null.
                return possibleBlends.FirstOrDefault(b => b.ToString() == blendedProduct);
            }
            else
            {
                var selectedBlend = possibleBlends.First();
                if (!string.IsNullOrEmpty(singlePrompt))
                {
                    // singlePrompt is a format string where {0}, {1} and {2} take the from, added
                    // and resulting item descriptions; the driver is not asked to choose.
                    await userDialogs.AlertAsync(string.Format(singlePrompt, selectedBlend.FromItem.Description, selectedBlend.AddItem.Description, selectedBlend.BecomesItem.Description),
                                                    "Blend Alert");
                }
                return selectedBlend;
            }
        }


    }
}
