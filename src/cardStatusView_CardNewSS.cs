/*
 * Runs a three-stage card reveal: CardIn, CardToBig and CardToClose. Each stage plays a named clip
 * on animationHost, switches effects for attr 0, 1 or 2, and stores a completion callback. The
 * callbacks run when cardStatusView_CardNewSSAnimation, registered in the four-argument Setup,
 * forwards finish events to the three On…Finished methods. Setup must come first because every
 * stage reads the stored info.
 */
using UnityEngine;
using System;

public class cardStatusView_CardNewSS : cardStatusView_Card {
    [SerializeField]
    private GameObject ssCharaObject;
    [SerializeField]
    private GameObject ssBGObject;
    [SerializeField]
    private GameObject ssCharaBigObject;
    [SerializeField]
    private GameObject insideFrameObject;
    
    [SerializeField]
    private GameObject ssIconLight;
    
    [SerializeField]
    private GameObject   fire;
    [SerializeField]
    private GameObject   water;
    [SerializeField]
    private GameObject   thunder;
  
    [SerializeField]
    private GameObject   particleFire;
    [SerializeField]
    private GameObject   particleWater;
    [SerializeField]
    private GameObject   particleThunder;

    [SerializeField]
    private GameObject   particleBigFire;
    [SerializeField]
    private GameObject   particleBigWater;
    [SerializeField]
    private GameObject   particleBigThunder;

    [SerializeField]
    private Animation animationHost;
    
    [SerializeField]
    private cardStatusView_CardNewSSAnimation animationCallback;
    
    private Action onCardInFinishAction;
    private Action onCardToBigFinishAction;
    private Action onCardCloseFinishAction;

    private SetupInfo info;

    /// <summary>
    /// Applies the base stamp logic, assigns the three textures, keeps info for the attribute
    /// switches, and registers this view with the animation relay.
    /// </summary>
    public void Setup(SetupInfo info, Texture2D chara, Texture2D bg, Texture2D charaBig) {
        Setup(info);
        ssCharaObject.renderer.material.mainTexture = chara;
        ssBGObject.renderer.material.mainTexture = bg;
        ssCharaBigObject.renderer.material.mainTexture = charaBig;
        this.info = info;
        animationCallback.SetHost(this);
    }
    
    public void DisableInsideFrame() {
        // The inside frame is optional here, and a missing object is skipped.
        if(insideFrameObject != null) {
            insideFrameObject.SetActive(false);
        }
    }
    
    public void EnableSSIconLight() {
		ssIconLight.SetActive(true);
    }
    
    public void CardIn(Action onCardInFinished) {
        animationHost.Play("cardIN");

        // An attr other than 0, 1 or 2 still plays the clip but changes no element objects.
        switch( info.attr ) {
        case 0:	// 炎
            fire.SetActive(true);
            water.SetActive(false);
            thunder.SetActive(false);

			particleFire.SetActive(true);
			// Clear before Play restarts each particle system empty, so a repeated reveal does not
			// show leftover particles.
			foreach( ParticleSystem sys in particleFire.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;

		case 1:	// 水
            fire.SetActive(false);
            water.SetActive(true);
            thunder.SetActive(false);

			particleWater.SetActive(true);
			foreach( ParticleSystem sys in particleWater.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;

		case 2:	// 雷
            fire.SetActive(false);
            water.SetActive(false);
            thunder.SetActive(true);

			particleThunder.SetActive(true);
			foreach( ParticleSystem sys in particleThunder.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;
		}

        // The caller's callback is wrapped so the icon light turns on before it runs.
        onCardInFinishAction = () => {
            ssIconLight.SetActive(true);
            onCardInFinished();
        };
    }
    
    public void CardToBig(Action onCardToBigFinished) {
        // The light stays off during the enlarged view. Only CardIn's finish or EnableSSIconLight
        // turns it back on.
        ssIconLight.SetActive(false);
        animationHost.Play("zensin");

        switch( info.attr ) {
        case 0:	// 炎
			particleBigFire.SetActive(true);
			foreach( ParticleSystem sys in particleBigFire.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;

		case 1:	// 水
			particleBigWater.SetActive(true);
			foreach( ParticleSystem sys in particleBigWater.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;

		case 2:	// 雷
			particleBigThunder.SetActive(true);
			foreach( ParticleSystem sys in particleBigThunder.GetComponentsInChildren<ParticleSystem>() ) {
				sys.Clear();
				sys.Play();
			}
			break;
		}
        
        onCardToBigFinishAction = onCardToBigFinished;
    }

    public void CardToClose(Action onCardCloseFinished) {
        ssIconLight.SetActive(false);
        animationHost.Play("OUT");
            
        switch( info.attr ) {
        case 0:	// 炎
			// Only the big particle object for this attribute is deactivated. The small particles
			// and element objects from CardIn are left as they are.
			particleBigFire.SetActive(false);
			break;

		case 1:	// 水
			particleBigWater.SetActive(false);
			break;

		case 2:	// 雷
			particleBigThunder.SetActive(false);
			break;
		}

        onCardCloseFinishAction = onCardCloseFinished;
    }
    /// <summary>
    /// Runs whatever callback the matching stage method stored, so each of these should follow its
    /// own stage call.
    /// </summary>
    public void OnCardInFinished()
    {
        onCardInFinishAction();
    }
    public void OnCardToBigFinished()
    {
        onCardToBigFinishAction();
    }
    public void OnCardCloseFinished()
    {
        onCardCloseFinishAction();
    }

    /// <summary>
    /// World position of the small character object.
    /// </summary>
    public Vector3 GetCardPosition() {
        return ssCharaObject.transform.position;
    }
}
