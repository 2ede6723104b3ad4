/*
 * Turns economy, revenue, store funnel, timed bundle, offer and alarm events into one log line
 * each. Every public method reduces its arguments to plain fields and hands them to Send, which
 * writes the event name followed by the fields joined with commas.
 */
using UnityEngine.Purchasing;

namespace BrataRen.MergeDragons
{
    /// <summary> Analytics events. The analytics service can't be had here: each event and its
    /// fields go to the log where the call to the service would be. </summary>
    public static class GGAnalyticsHelper
    {
        public static void SendEconEarnEvent( CurrencyID currency, EnumEconEarnType earnType, string levelID, MatchObjectDefinition source, long itemIid, int amount, PremiumCurrencyPackDefinition packDef, Product product )
        {
            // A null source, pack or product becomes a null field, which string.Join writes as
            // empty text. Earn events therefore work without a purchase behind them.
            Send( "econ_earn", currency, earnType, levelID, source == null ? null : source.Name, itemIid, amount, packDef == null ? null : packDef.UnityID, product == null ? null : product.transactionID );
        }

        public static void SendEconSpendEvent( CurrencyID currency, EnumEconSpendType spendType, string levelID, MatchObjectDefinition source, long itemIid, int amount )
        {
            Send( "econ_spend", currency, spendType, levelID, source == null ? null : source.Name, itemIid, amount );
        }

        public static void SendRevenueEvent( PremiumCurrencyPackDefinition def, Product product )
        {
            // Unlike the earn event, this reads from both arguments directly, so def and product
            // must not be null.
            Send( "revenue", def.UnityID, def.Cost, product.transactionID );
        }

        public static void SendStoreFunnelIAPEvent( string funnel, string step, PremiumCurrencyPackDefinition def, string location )
        {
            Send( "store_funnel_iap", funnel, step, def.UnityID, location );
        }

        public static void SendTimedBundleEvent( string bundleType, string step, string bundleID, double remainingTime )
        {
            Send( "timed_bundle", bundleType, step, bundleID, remainingTime );
        }

        public static void SendCRMOfferEvent( string step, MDCRMOffer offer, string transactionID )
        {
            Send( "crm_offer", step, offer.Id, transactionID );
        }

        public static void SendAlarmFunnelEvent( string step, string alarmID, ulong drawnObjectGuid )
        {
            Send( "alarm_funnel", step, alarmID, drawnObjectGuid );
        }

        /// <summary>
        /// Each field is formatted with its ToString. For example, Send("crm_offer", "shown", "o1",
        /// null) logs "Analytics crm_offer: shown, o1, " with an empty last field.
        /// </summary>
        static void Send( string eventName, params object[] fields )
        {
            UnityEngine.Debug.Log( "Analytics " + eventName + ": " + string.Join( ", ", fields ) );
        }
    }
}
