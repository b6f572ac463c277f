using System;

namespace Core
{
    /// <summary>
    /// What the app, the fragments and the helpers need from any of its activities: the node
    /// store, the screen metrics, and the dialogs, toasts and progress it shows.
    /// </summary>
    public interface ICoreActivity
    {
        NodeStore NodeStore { get; }

        bool activityIsPaused { get; set; }
        string activityRefTrackingID { get; set; }

        float activityWidthPx { get; set; }
        float activityDensity { get; set; }

        string GetString(int ResId);

        void ShowDialog(string title, string msg, bool finish = false);
        void ShowToast(string title);
        void ShowProgress(string Message);
        void HideProgress();

        void SessionReset();
        void SessionResetVouchers();
        void SessionExpireVouchers(string voucherIDs);
        void ShowBlockingDialog(string msg);
        void ShowBlockWarningDialog(string msg);
        void HideBlockingDialog();

        void FinishActivity();
        void RefreshView();
    }

    /// <summary>
    /// An activity that binds NodeStoreService; the service connection hands it the binder.
    /// </summary>
    public interface INodeStoreActivity
    {
        NodeStoreBinder nodeStoreBinder { get; set; }
        bool nodeStoreIsBound { get; set; }
    }
}
