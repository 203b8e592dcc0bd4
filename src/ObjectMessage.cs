/// <summary>
/// Messages sent to characters, as Character.MessageType.
/// </summary>
public enum ObjectMessage
{
	MESSAGE_NONE = 0,
	MESSAGE_DIE = 1
}
