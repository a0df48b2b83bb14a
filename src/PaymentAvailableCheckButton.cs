/*
 * Performs the normal screen switch only when ItemStore is ready; otherwise it shows the warning
 * windows.
 */
using UnityEngine;

public class PaymentAvailableCheckButton : SwitchScreenButton
{
    public Window[] warningWindows;

    public override void Click()
    {
        if (ItemStore.IsReady())
        {
            base.Click();
        }
        else
        {
            Window.SwitchWindows("PaymentAvailableCheckButton " + gameObject.name, warningWindows, true);
        }
    }
}
