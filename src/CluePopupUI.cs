/*
 * Shows a clue message popup under the scene object named Canvas and fades it in. After stayTime
 * it fades the popup out and destroys it 0.4 seconds later.
 */
using TMPro;
using UnityEngine;

public class CluePopupUI : MonoBehaviour
{
    [SerializeField] TutorialFade fade;
    [SerializeField] TMP_Text text;
    [SerializeField] float stayTime = 2f;

    float timer;

    void Awake()
    {
        if (!fade) fade = GetComponentInChildren<TutorialFade>(true);
        // The countdown starts at Awake, not at Show, so any time before Show counts against
        // stayTime.
        timer = stayTime;
    }

    public void Show(string msg)
    {
        gameObject.SetActive(true);

        // Canvasがあれば乗せたい、なければ現状親の配下にしてOK
        var canvas = GameObject.Find("Canvas");
        if (canvas != null) transform.SetParent(canvas.transform, false);

        if (text)
            text.text = msg;

        if (fade)
            fade.FadeIn();
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            if (fade) fade.FadeOut(true);
            Destroy(gameObject, 0.4f);
        }
    }
}
