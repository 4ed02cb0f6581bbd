/// <summary>
/// Localises data that arrives from the server in the default language.
/// </summary>
public static class Translater {

	/// <summary>
	/// Replaces the box's name with its text in section "shops" under "box_" + the box type, e.g.
	/// "box_1" for an Amateur box. The server's name stays when there is no such text.
	/// </summary>
	public static void TranslateBox(ref BoxData bd) {
		if (bd == null) {
			return;
		}

		bd.name = I18NDictionary.Get("shops", "box_" + (int)bd.type, bd.name != null ? bd.name : string.Empty);
	}
}
