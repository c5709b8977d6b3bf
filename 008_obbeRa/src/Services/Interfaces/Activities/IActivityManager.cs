/*
 * Declares starting, finishing and rejecting an activity. The tuple results pair a success flag
 * with a message, and the rejection check hands its message back through an out parameter.
 */
using obbeRa.Models.DataModel;
using System;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces.Activities
{
  public interface IActivityManager
  {
    Task<Tuple<bool, string>> StartActivity(Activity activity);
    Task<Tuple<bool, string>> FinishActivity(Activity activity);
    Tuple<bool, string> RejectActivity(Activity activity, string reason);
    bool CanRejectActivity(Activity activity, out string message);
    Task<bool> CanStartStop(Activity activity, DateTime earliestEta);
  }
}
