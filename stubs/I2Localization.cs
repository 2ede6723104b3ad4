// Stand-in for I2 Localization: the terms that the game's scripts read, in English.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static class Script
        {
            /// <summary>
            /// Every term is a fixed English string whatever language is chosen; the class that I2
            /// Localization generates reads each term through LocalizationManager in the current
            /// language.
            /// </summary>
            public static string Button_Hail => "Hail!";
            public static string Button_Okay => "Okay";
            public static string Button_PlayCamp => "Play Camp";
            public static string Currency_Premium_Plural => "Gems";
            public static string Dialog_BoughtGems_Body => "You bought {0} gems!";
            public static string Dialog_CannotSpendGemsChild_Title => "Gems";
            public static string Dialog_CannotSpendGemsChild_Body => "Ask a grown-up to buy gems.";
            public static string Dialog_NotEnoughGems_Title => "Not Enough Gems";
            public static string Dialog_NotEnoughGems_Body => "You need more gems.";
            public static string Dialog_RefillChalices_Title => "Refill Chalices";
            public static string Dialog_RefillChalices_Body => "Refill your chalices with gems?";
            public static string Dialog_NotEnoughChalices_Title => "Not Enough Chalices";
            public static string Dialog_NotEnoughChalices_BodyA => "You are out of chalices.";
            public static string Dialog_NotEnoughChalices_BodyB => "Refill them with gems?";
            public static string Dialog_NoEnergy_ShortcutToCamp_Header => "Out of Chalices";
            public static string Dialog_NoEnergy_ShortcutToCamp_Body => "Play in your camp while they refill.";
            public static string Dialog_Purchase_Incomplete_Title => "Purchase Incomplete";
            public static string Dialog_Purcahse_StillPending_Body => "Your purchase is still pending.";
            public static string Dialog_Purcahase_Declined_Title => "Payment Declined";
            public static string Dialog_Purcahse_Declined_Body => "Your payment was declined.";
            public static string Dialog_Purcahase_Unavailable_Title => "Unavailable";
            public static string Dialog_Purcahse_Unavailable_Body => "This item is not available.";
            public static string Dialog_Purcahse_BillingNotReady_Body => "The store is not ready.";
            public static string Dialog_Purcahase_Cancelled_Title => "Purchase Cancelled";
            public static string Dialog_Purcahse_UserCancelled_Body => "You cancelled the purchase.";
            public static string Dialog_Purcahse_ErrorUnknown_Body => "Something went wrong with the purchase.";
        }
    }
}
