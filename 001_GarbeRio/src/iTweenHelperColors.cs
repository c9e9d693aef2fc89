using UnityEngine;

public partial class iTweenHelper {

	/// <summary>
	/// Fading in goes from clear white (black when toBlack) to white at toAlpha; fading out goes
	/// from white to white at toAlpha (black when toBlack).
	/// </summary>
	static void GetFromAndToColors(bool fadeIn, bool toBlack, out Color from, out Color to, float toAlpha) {
		if(fadeIn) {
			from = toBlack ? Color.black : new Color(1.0f, 1.0f, 1.0f, 0.0f);
			to = new Color(1.0f, 1.0f, 1.0f, toAlpha);
		}
		else {
			from = Color.white;
			to = toBlack ? Color.black : new Color(1.0f, 1.0f, 1.0f, toAlpha);
		}
	}
}
