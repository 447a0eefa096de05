/*
 * Singleton that holds the step number and skip flag for the combine animation and handles button
 * presses on it. Start sets step 1; CardsMov3DUI_MIX sets step 2 in Open, step 3 when it
 * finalizes, and END_WAIT after its wait. A press before END doubles Time.timeScale and sets the
 * skip flag that CardsMov3DUI_MIX polls. A press at END_WAIT calls EndMov.
 */
using UnityEngine;

public class CardsMov_Gousei : EL_Singleton<CardsMov_Gousei>
    {
        public enum MOV_STEP : int
        {
            INIT,           // 0.初期設定
            START,          // 1.演出開始から状態不明(canvas消してる)
            RESULT_START,   // 2.リザルトUI召喚中
            END,            // 3.演出終了
            END_WAIT,       // 4.演出終了後待ちの際段階
            GO_NEXT,        // 5.
        };

        // またまたシングルトン用の宣言
        protected override void Initialize() { }

        private int CardsMovSteps;
        private bool IsSkip = false;

        public int getCardsMovSteps()
        {
            return CardsMovSteps;
        }
        public void setCardsMovSteps(int _step)
        {
            CardsMovSteps = _step;
        }
        public bool getCardsMovIsSkip()
        {
            return IsSkip;
        }
        public void setCardsMovIsSkip(bool _IsSkip) {
            IsSkip = _IsSkip;
        }

        /// <summary>
        /// Initialization
        /// </summary>
        void Start()
        {
            setCardsMovSteps(1);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Resets the speed that a skip doubled.
        /// </summary>
        void OnDestroy() {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Raises the button released event.
        /// </summary>
        /// <param name="dest">Destination.</param>
        void OnButtonReleased(Vector3 dest)
        {
            // 演出中
            if (getCardsMovSteps() < (int)MOV_STEP.END)
            {
                // 演出速度2倍にする(暫定仕様)
                Time.timeScale = 2f;
                // CardsMov3DUI_MIX reads this flag every frame and jumps to its final state.
                setCardsMovIsSkip(true);
            }
            // 演出終了後
            else if (getCardsMovSteps() == (int)MOV_STEP.END)
            {
            }
            // 演出終了待ち
            else if (getCardsMovSteps() == (int)MOV_STEP.END_WAIT)
            {
                EndMov();
            }
            // 次へいく
            else if (getCardsMovSteps() == (int)MOV_STEP.GO_NEXT)
            {
                // 通常状態以外は何もしない
                return;
            }
        }

        // アニメーションを終了させる
        void EndMov()
        {

        // Sets GO_NEXT first so later presses return, then restores the main BGM and the UI
        // camera, notifies MixCardScene and destroys this object.
        Debug.Log("Mix OnButtonReleased");
        //日本人大好きなので日本語でコメント。クリックしてシーン終了押した時点ですぐにUIを復活させる。
        setCardsMovSteps((int)MOV_STEP.GO_NEXT);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Main);
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
        EL_Singleton<MixCardScene>.GetInstance().OnCompleteMixAnimation();

        Destroy(this.gameObject);
        }

    }
