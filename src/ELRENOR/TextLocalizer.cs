using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELRENOR
{

	/// <summary>
	/// Localizes a Text component.  A localization id is specified as well as optional variables to compose the text.
	/// </summary>
	[RequireComponent (typeof (Text))]
	public class TextLocalizer : MonoBehaviour
	{	
		[SerializeField]
		public string localizationId = null;

		[SerializeField]
		private bool toUpperInvariant = false;

		protected Text text;

		private void Awake()
		{
			// Awake runs before OnEnable, so this is set before the first Localize.
			text = GetComponent<Text>();
		}

		private void OnEnable()
		{      
			Localize();
		}

		protected virtual void Localize()
		{
			// Edit mode leaves the label's stored text untouched.
			if (!Application.isPlaying) {
				return;
			}

			string value = Localization.Localize(GetLocalizationId());
			text.text = value;

			if (toUpperInvariant) {
				text.text = text.text.ToUpperInvariant();
			}

			// Only plain Italic is promoted, so repeated calls leave BoldAndItalic unchanged.
			if (text.fontStyle == FontStyle.Italic) {
				text.fontStyle = FontStyle.BoldAndItalic;
			}
		}

		protected virtual string GetLocalizationId()
		{
			return localizationId;
		}

		private void OnLanguageChanged()
		{
			Localize();
		}
	}

}
