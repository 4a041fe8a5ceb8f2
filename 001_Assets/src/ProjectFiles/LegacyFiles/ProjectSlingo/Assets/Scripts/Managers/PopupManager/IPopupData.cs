// Data handed to BasePopup.Configure(IPopupData) by PopupManager.RequestPushDialog(type, data).
public interface IPopupData {
}
