/*
 * Kind of push token. Values start at 1, so 0 matches neither kind.
 */
namespace MivaNia.Messages
{
	public enum PushTokenType
	{
		apple = 1,
		google = 2,
	};
}
