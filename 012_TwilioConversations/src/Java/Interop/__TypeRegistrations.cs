/*
 * Connects Java classes in the com/twilio/conversations package to their managed binding types so
 * the runtime can resolve them by Java name. RegisterPackages gives TypeManager the package prefix
 * and a resolver delegate. When that resolver is called, it builds a table of Java-to-managed name
 * pairs on first use. It then turns the matched managed name into a System.Type through Lookup.
 */
using Java.Interop;

namespace Java.Interop {

	internal class __TypeRegistrations {
		/// <summary>
		/// Each entry reads "java/class/Name:Managed.Type.Name", with Java nested classes written
		/// after '$'. The field stays null until the resolver first runs.
		/// </summary>
		private static string[] package_com_twilio_conversations_mappings;

		/// <summary>
		/// The package array and the converter array are paired by index, so the single prefix here
		/// goes with the single resolver delegate.
		/// </summary>
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[]{"com/twilio/conversations"},
				new System.Converter<string, System.Type>[]{new System.Converter<string, System.Type> (lookup_com_twilio_conversations_package)}
			);
		}

		/// <summary>
		/// Works in two steps: the string table gives a managed type name, then Type.GetType loads
		/// it. A Java class with no entry returns null straight away, and GetType is never called.
		/// </summary>
		private static System.Type Lookup (string[] mappings, string javaType)
		{
			var type = TypeManager.LookupTypeMapping (mappings, javaType);
			if (type == null)
				return null;
			return System.Type.GetType (type);
		}

		private static System.Type lookup_com_twilio_conversations_package (string klass)
		{
			// The table is created only on the first lookup and then reused by every later call,
			// so registering the package costs nothing until a class is resolved.
			if (package_com_twilio_conversations_mappings == null) {
				package_com_twilio_conversations_mappings = new string[]{
					"com/twilio/conversations/AggregatedDeliveryReceipt:Twilio.Conversations.AggregatedDeliveryReceipt",
					"com/twilio/conversations/AggregatedDeliveryReceipt$DeliveryAmount:Twilio.Conversations.AggregatedDeliveryReceipt/DeliveryAmount",
					"com/twilio/conversations/Attributes:Twilio.Conversations.JsonAttributes",
					"com/twilio/conversations/BuildConfig:Twilio.Conversations.BuildConfig",
					"com/twilio/conversations/Conversation$ConversationState:Twilio.Conversations.IConversation/ConversationState",
					"com/twilio/conversations/Conversation$ConversationStatus:Twilio.Conversations.IConversation/ConversationStatus",
					"com/twilio/conversations/Conversation$NotificationLevel:Twilio.Conversations.IConversation/NotificationLevel",
					"com/twilio/conversations/Conversation$SynchronizationStatus:Twilio.Conversations.IConversation/SynchronizationStatus",
					"com/twilio/conversations/Conversation$UpdateReason:Twilio.Conversations.IConversation/UpdateReason",
					"com/twilio/conversations/ConversationLimits:Twilio.Conversations.ConversationLimits",
					"com/twilio/conversations/ConversationsClient$ConnectionState:Twilio.Conversations.IConversationsClient/ConnectionState",
					"com/twilio/conversations/ConversationsClient$FCMToken:Twilio.Conversations.IConversationsClient/FCMToken",
					"com/twilio/conversations/ConversationsClient$LogLevel:Twilio.Conversations.IConversationsClient/LogLevel",
					"com/twilio/conversations/ConversationsClient$SynchronizationStatus:Twilio.Conversations.IConversationsClient/SynchronizationStatus",
					"com/twilio/conversations/ConversationsException:Twilio.Conversations.ConversationsException",
					"com/twilio/conversations/DetailedDeliveryReceipt:Twilio.Conversations.DetailedDeliveryReceipt",
					"com/twilio/conversations/DetailedDeliveryReceipt$DeliveryStatus:Twilio.Conversations.DetailedDeliveryReceipt/DeliveryStatus",
					"com/twilio/conversations/ErrorInfo:Twilio.Conversations.ErrorInfo",
					"com/twilio/conversations/ErrorInfo$Companion:Twilio.Conversations.ErrorInfo/CompanionStatic",
					"com/twilio/conversations/ErrorReason:Twilio.Conversations.ErrorReason",
					"com/twilio/conversations/ListenerException:Twilio.Conversations.ListenerException",
					"com/twilio/conversations/MediaCategory:Twilio.Conversations.MediaCategory",
					"com/twilio/conversations/MediaCategory$Companion:Twilio.Conversations.MediaCategory/CompanionStatic",
					"com/twilio/conversations/Message$UpdateReason:Twilio.Conversations.IMessage/UpdateReason",
					"com/twilio/conversations/NotificationPayload:Twilio.Conversations.NotificationPayload",
					"com/twilio/conversations/NotificationPayload$Type:Twilio.Conversations.NotificationPayload/Type",
					"com/twilio/conversations/Participant$Type:Twilio.Conversations.IParticipant/Type",
					"com/twilio/conversations/Participant$UpdateReason:Twilio.Conversations.IParticipant/UpdateReason",
					"com/twilio/conversations/User$UpdateReason:Twilio.Conversations.IUser/UpdateReason",
				};
			}
			// Names need not match across the two sides: "com/twilio/conversations/Attributes"
			// resolves to Twilio.Conversations.JsonAttributes, and ErrorInfo$Companion resolves to
			// ErrorInfo/CompanionStatic.
			return Lookup (package_com_twilio_conversations_mappings, klass);
		}
	}
}
