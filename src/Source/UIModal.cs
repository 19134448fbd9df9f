/*
 * A UI layer whose focus and visibility overrides only defer to UILayer, adding no behaviour.
 */
using UnityEngine;
using MBEvents;
using DG.Tweening;

namespace Wytchwood
{
	public class UIModal : UILayer
	{
		public override void GainFocus()
		{
			base.GainFocus();
		}

		public override void LoseFocus()
		{
			base.LoseFocus();
		}

		public override void Show()
		{
			base.Show();
		}

		public override void Hide()
		{
			base.Hide();
		}
	}
}
