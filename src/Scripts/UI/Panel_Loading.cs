using UnityEngine;

// The loading screen's bar: PlayLoading moves it towards a value over time, isPlaying while it moves.
public class Panel_Loading : MonoBehaviour
{
    [SerializeField]
    UISlider slider;

    public float speed = 2f;

    public bool isPlaying { get; private set; }

    /// <summary>The loading screen is shown.</summary>
    public bool bUse { get; private set; }

    float value;
    float target;

    public void SetValue(float v)
    {
        value = v;
        target = v;
        isPlaying = false;
        slider.value = v;
    }

    public void PlayLoading(float v)
    {
        target = v;
        isPlaying = true;
    }

    public void Show(bool bShow)
    {
        bUse = bShow;
        if (bShow)
        {
            SetValue(0f);
        }
        gameObject.SetActive(bShow);
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }
        value = Mathf.MoveTowards(value, target, speed * Time.deltaTime);
        slider.value = value;
        if (value == target)
        {
            isPlaying = false;
        }
    }
}
