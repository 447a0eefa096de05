/*
 * Forwards three finish notifications to the cardStatusView_CardNewSS registered through SetHost,
 * and ignores them while no host is set.
 */
using UnityEngine;

public class cardStatusView_CardNewSSAnimation : MonoBehaviour {
    private cardStatusView_CardNewSS host = null;

    public void SetHost(cardStatusView_CardNewSS host) {
        this.host = host;
    }

    private void OnCardInFinished() {
        if(host != null) {
            host.OnCardInFinished();
        }
    }
    private void OnCardToBigFinished() {
        if(host != null) {
            host.OnCardToBigFinished();
        }
    }
    private void OnCardCloseFinished() {
        if(host != null) {
            host.OnCardCloseFinished();
        }
    }
}
