/*
 * Routing effect that resolves to the platform effect registered as Effects.ClearEntryEffect.
 */
using Xamarin.Forms;

namespace Cyrivia.Effects
{
    public class ClearEntryEffect : RoutingEffect
    {
        public ClearEntryEffect() : base("Effects.ClearEntryEffect")
        {
        }
    }
}
