// Stand-in for the Android Support library's DialogFragment (v4): a fragment shown in its own
// Dialog (from OnCreateDialog) instead of a container. Show adds it through a transaction; its view,
// if it makes one, becomes the dialog's content; the dialog is shown when the fragment starts and
// dismissed with the fragment.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		const int StyleNormal = 0;
		const int StyleNoTitle = 1;
		public const int StyleNoFrame = 2;
		const int StyleNoInput = 3;

		internal bool showsDialog = true;
		int style = StyleNormal;
		int theme;
		bool cancelable = true;
		bool dismissed;
		bool shownByMe;
		bool viewDestroyed;
		Dialog dialog;

		public DialogFragment () { }

		public Dialog Dialog => dialog;
		public int Theme => theme;

		public void SetStyle (int style, int theme)
		{
			this.style = style;
			if (style == StyleNoFrame || style == StyleNoInput)
				this.theme = 16973913;
			if (theme != 0)
				this.theme = theme;
		}

		public void Show (FragmentManager manager, string tag)
		{
			dismissed = false;
			shownByMe = true;
			manager.BeginTransaction ().Add (this, tag).Commit ();
		}

		public void Dismiss () => DismissInternal (false);

		void DismissInternal (bool allowStateLoss)
		{
			if (dismissed)
				return;
			dismissed = true;
			shownByMe = false;
			if (dialog != null)
				dialog.Dismiss ();
			viewDestroyed = true;
			if (FragmentManager != null) {
				var ft = FragmentManager.BeginTransaction ().Remove (this);
				if (allowStateLoss)
					ft.CommitAllowingStateLoss ();
				else
					ft.Commit ();
			}
		}

		public virtual Dialog OnCreateDialog (Bundle savedInstanceState) => new Dialog (Activity, Theme);

		public virtual void OnCancel (IDialogInterface dialog) { }

		public virtual void OnDismiss (IDialogInterface dialog)
		{
			if (!viewDestroyed)
				DismissInternal (true);
		}

		// ---- the dialog follows the fragment ----

		internal override LayoutInflater GetLayoutInflaterForView (Bundle savedInstanceState)
		{
			if (!showsDialog)
				return base.GetLayoutInflaterForView (savedInstanceState);
			dialog = OnCreateDialog (savedInstanceState);
			if (dialog != null) {
				// StyleNoInput only drops the title here; the library also makes that dialog's
				// window neither focusable nor touchable.
				if (style == StyleNoInput || style == StyleNoFrame || style == StyleNoTitle)
					dialog.Window?.RequestFeature (WindowFeatures.NoTitle);
				return LayoutInflater.From (dialog.Context);
			}
			return LayoutInflater.From (Activity);
		}

		internal override void PerformAttach ()
		{
			base.PerformAttach ();
			if (!shownByMe)
				dismissed = false;
		}

		internal override void PerformActivityCreated (Bundle savedInstanceState)
		{
			base.PerformActivityCreated (savedInstanceState);
			if (!showsDialog || dialog == null)
				return;
			var view = View;
			if (view != null) {
				if (view.Parent != null)
					throw new InvalidOperationException ("DialogFragment can not be attached to a container view");
				dialog.SetContentView (view);
			}
			// Cancelable always stays true, since this stub has no setter for it, unlike the
			// library's DialogFragment.
			dialog.SetCancelable (cancelable);
			dialog.SetOnCancelListener (this);
			dialog.SetOnDismissListener (this);
		}

		internal override void PerformStart ()
		{
			base.PerformStart ();
			if (dialog != null) {
				viewDestroyed = false;
				dialog.Show ();
			}
		}

		internal override void PerformStop ()
		{
			base.PerformStop ();
			dialog?.Hide ();
		}

		internal override void PerformDestroyView ()
		{
			base.PerformDestroyView ();
			if (dialog != null) {
				viewDestroyed = true;
				dialog.Dismiss ();
				dialog = null;
			}
		}

		internal override void PerformDetach ()
		{
			base.PerformDetach ();
			if (!shownByMe && !dismissed)
				dismissed = true;
		}
	}
}
