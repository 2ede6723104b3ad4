/*
 * Shows modals by recording them in a list of open modals and logging their text. A modal leaves
 * the list when it is pressed or cancelled and then runs the matching callback. Errors go to the
 * error log, and the screen centre is projected through the camp camera, which must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GuiManager
{
    //================================================
    /// <summary> A modal on screen. It stays open until its button is pressed (or it is
    /// cancelled), which closes it and runs its callback. </summary>
    public class Modal
    {
        public string Title;
        public string Body;
        public string Button;
        public System.Action OnPress;
        public System.Action OnCancel;

        public void Press()
        {
            // The modal is removed before the callback runs, so a callback that opens another
            // modal already sees this one closed.
            s_openModals.Remove( this );
            if( OnPress != null ) { OnPress(); }
        }

        public void Cancel()
        {
            s_openModals.Remove( this );
            if( OnCancel != null ) { OnCancel(); }
        }
    }

    /// <summary> The modals open now, in the order they were shown. </summary>
    public static List<Modal> s_openModals = new List<Modal>();

    //================================================
    public static void ErrorMessage( string message )
    {
        Debug.LogError( message );
    }

    //================================================
    public static void ShowModal_1Button( string title, string body, string button = null, bool blockInput = true, System.Action onPress = null )
    {
        // With no button text given, the localised Okay label is used.
        Show( new Modal { Title = title, Body = body, Button = button ?? I2.Loc.ScriptLocalization.Script.Button_Okay, OnPress = onPress } );
    }
    public static void ShowModal_1Button( string title, string body, string button, bool blockInput, string tutorialTag, bool showCloseButton, System.Action onClose, System.Action onPress )
    {
        // The close action becomes the cancel callback, so closing the modal runs onClose and not
        // onPress.
        Show( new Modal { Title = title, Body = body, Button = button, OnPress = onPress, OnCancel = onClose } );
    }

    //================================================
    public static void ShowModal_PurchaseConfirmation( string title, string body, CurrencyID currency, int cost, bool blockInput, System.Action onConfirm, System.Action onCancel )
    {
        // The button shows the price. For example, a cost of 5 in Premium gives "5 Premium".
        Show( new Modal { Title = title, Body = body, Button = cost + " " + currency, OnPress = onConfirm, OnCancel = onCancel } );
    }

    static void Show( Modal modal )
    {
        s_openModals.Add( modal );
        Debug.Log( "Modal: " + modal.Title + " | " + modal.Body + " [" + modal.Button + "]" );
    }

    //================================================
    public static Vector3 GetScreenCenterInScreenSpace()
    {
        // Half the screen size in pixels, with a depth of 0. For example, a 1920 by 1080 screen
        // gives (960, 540, 0).
        return new Vector3( Screen.width / 2f, Screen.height / 2f, 0f );
    }

    public static Vector3 GetScreenCenterInWorldSpace()
    {
        // ScreenToWorldPoint reads the z of 0 as the distance from the camera. This throws if
        // CameraManager has not woken yet.
        return CameraManager.Camera.ScreenToWorldPoint( GetScreenCenterInScreenSpace() );
    }
}
