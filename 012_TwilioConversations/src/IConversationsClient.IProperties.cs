/*
 * Declares the read side of client properties as a Java-bound interface: command timeout,
 * certificate-authority deferral, region and proxy use, plus the Java constants for default and
 * minimum command timeout. Its static constructor resolves the builder implementation class once,
 * which NewBuilder relies on. PropertiesConsts repeats the two constants and is marked obsolete in
 * favour of the interface constants.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Twilio.Conversations
{
    public partial interface IConversationsClient
    {
        [Register ("com/twilio/conversations/ConversationsClient$Properties", "", "Twilio.Conversations.IConversationsClient/IPropertiesInvoker")]
        public partial interface IProperties : IJavaObject, IDisposable, IJavaPeerable
        {
            /// <summary>
            /// Handle of the builder class found in the static constructor; NewBuilder reads it to
            /// create builders.
            /// </summary>
            public static readonly IntPtr _clientPropertiesBuilderClass;

            [Register ("DEFAULT_COMMAND_TIMEOUT")]
            public const int DefaultCommandTimeout = 90000;

            [Register ("MIN_COMMAND_TIMEOUT")]
            public const int MinCommandTimeout = 10000;

            static IProperties ()
            {
                // Runs once, before any static member of IProperties is used; the class name must
                // match the Java implementation exactly or FindClass fails and IProperties cannot
                // initialise.
                _clientPropertiesBuilderClass = JNIEnv.FindClass ("com/twilio/conversations/ConversationsClientImpl$PropertiesImpl$BuilderImpl");
            }

            int CommandTimeout {
                [Register ("getCommandTimeout", "()I", "GetGetCommandTimeoutHandler:Twilio.Conversations.IConversationsClient/IPropertiesInvoker, Twilio.Conversations.Droid")] get;
            }

            bool DeferCA {
                [Register ("getDeferCA", "()Z", "GetGetDeferCAHandler:Twilio.Conversations.IConversationsClient/IPropertiesInvoker, Twilio.Conversations.Droid")] get;
            }

            string Region {
                [Register ("getRegion", "()Ljava/lang/String;", "GetGetRegionHandler:Twilio.Conversations.IConversationsClient/IPropertiesInvoker, Twilio.Conversations.Droid")] get;
            }

            [Register ("useProxy", "()Z", "GetUseProxyHandler:Twilio.Conversations.IConversationsClient/IPropertiesInvoker, Twilio.Conversations.Droid")]
            bool UseProxy ();

        } // IProperties

        [Obsolete ("Use the 'Twilio.Conversations.IConversationsClient.IProperties' type. This class will be removed in a future release.")]
        [Register ("com/twilio/conversations/ConversationsClient$Properties", DoNotGenerateAcw = true)]
        public abstract class PropertiesConsts : Java.Lang.Object {
            [Obsolete ("Use 'Twilio.Conversations.IConversationsClient.IProperties.DefaultCommandTimeout'. This class will be removed in a future release.")]
            [Register ("DEFAULT_COMMAND_TIMEOUT")]
            public const int DefaultCommandTimeout = 90000;

            [Obsolete ("Use 'Twilio.Conversations.IConversationsClient.IProperties.MinCommandTimeout'. This class will be removed in a future release.")]
            [Register ("MIN_COMMAND_TIMEOUT")]
            public const int MinCommandTimeout = 10000;

            /// <summary>
            /// An internal constructor on an abstract class means only this assembly can derive
            /// from it; the constants themselves are reached statically.
            /// </summary>
            internal PropertiesConsts ()
            {
            }
        } // PropertiesConsts
    } // IConversationsClient
}
