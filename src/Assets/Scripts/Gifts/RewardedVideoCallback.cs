using System;
using AppodealAds.Unity.Common;

/// <summary>
/// Hears a rewarded video (the doubled daily gift and level reward, the shop's ad gift): shown, watched to the end,
/// closed before the end (a cancel), expired.
/// </summary>
class RewardedVideoCallback : IRewardedVideoAdListener
{
    protected Action _onFinish;
    protected Action _onClose;
    protected Action _onShow;
    protected Action _onExpired;

    public RewardedVideoCallback(Action onFinish, Action onClose, Action onShow, Action onExpired)
    {
        this._onFinish = onFinish;
        this._onClose = onClose;
        this._onShow = onShow;
        this._onExpired = onExpired;
    }

    public void onRewardedVideoLoaded(bool precache)
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShowFailed()
    {
    }

    public void onRewardedVideoShown()
    {
        if (_onShow != null)
            _onShow();
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        if (_onFinish != null)
            _onFinish();
    }

    public void onRewardedVideoClosed(bool finished)
    {
        if (!finished && _onClose != null)
            _onClose();
    }

    public void onRewardedVideoExpired()
    {
        if (_onExpired != null)
            _onExpired();
    }

    public void onRewardedVideoClicked()
    {
    }
}
