using System;
using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// A one-line text field: a tap gives it the focus, typed text goes into valueLabel, Return
	/// confirms (onOK) and losing the focus otherwise, e.g. by Escape, cancels (onCancel).
	/// </summary>
	public class InputField : TexturedRect, IFocusElement
	{
		public Label valueLabel;
		public event Action onOK;
		public event Action onCancel;
		bool focused;
		bool confirmed;

		public InputField(Font.Font font, float size, Font.TextAlign align)
		{
			valueLabel = new Label(font, new Unit(size, SUnit.screenHeight), align, Font.TextVAlign.middle)
				.SetText("")
				.Style("width:100%;height:100%;")
				.AppendTo(this) as Label;
			onTap += FieldTap;
		}

		/// <summary>
		/// The text shown in valueLabel.
		/// </summary>
		public string value
		{
			get { return valueLabel.text; }
			set { valueLabel.text = value ?? ""; }
		}

		public void FieldTap(Element sender, Event evnt)
		{
			owner.SetFocus(this);
		}

		Element IFocusElement.Element()
		{
			return this;
		}

		public void SetFocus(bool focus)
		{
			if (focus == focused)
				return;
			focused = focus;
			if (focus)
				confirmed = false;
			else if (!confirmed && onCancel != null)
				onCancel();
		}

		public void UpdateInput()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				owner.SetFocus(null);
		}

		/// <summary>
		/// Appends typed characters; '\b' deletes the last one, '\n' or '\r' confirms and drops the
		/// focus.
		/// </summary>
		public void InsertString(string input)
		{
			foreach (char c in input)
			{
				if (!focused)
					return;
				if (c == '\b')
				{
					string v = value ?? "";
					if (v.Length > 0)
						value = v.Substring(0, v.Length - 1);
				}
				else if (c == '\n' || c == '\r')
				{
					confirmed = true;
					if (onOK != null)
						onOK();
					if (focused)
						owner.SetFocus(null);
				}
				else if (!char.IsControl(c))
					value = (value ?? "") + c;
			}
		}
	}
}
