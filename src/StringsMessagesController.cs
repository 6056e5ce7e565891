/// <summary>
/// Only the message kinds remain; the value is the emotion index of MainGUI.TypeTextMessage
/// (Arco_emotions: 0 neutral, 1 warning).
/// </summary>
public class StringsMessagesController
{
	public enum MESSAGE_TYPE { INFO = 0, WARNING = 1 }
}
