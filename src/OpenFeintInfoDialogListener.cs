/// <summary>
/// Notified when the info dialog closes, receiving a boolean status.
/// </summary>
public interface OpenFeintInfoDialogListener {
	void OpenFeintInfoDialogClosed (bool status);
}
