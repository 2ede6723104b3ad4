using UnityEngine;

/// <summary> Tells the player how many gems they bought. </summary>
public class Modal_BoughtGems : MonoBehaviour
{
    public void ShowFor( PremiumCurrencyPackDefinition def )
    {
        GuiManager.ShowModal_1Button( I2.Loc.ScriptLocalization.Script.Currency_Premium_Plural, string.Format( I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Body, def.NumberOfGems ) );
    }
}
