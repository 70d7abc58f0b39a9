using UnityEngine;

public class SliderValuePass : MonoBehaviour
{
    UnityEngine.UI.Text progress;
    // Start is called before the first frame update
    void Start()
    {
        progress = GetComponent<UnityEngine.UI.Text>();            
    }

    public void UpdateProgress(float content)
    {
        // Expects a fraction from 0 to 1, so 0.456 shows as "46%".
        progress.text = Mathf.Round(content * 100).ToString() + "%";
    }
}
