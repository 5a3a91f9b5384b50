/*
 * Builds one button per palette colour by cloning a hidden template, tracks the selected colour
 * and its index, and saves that index in PlayerPrefs so the choice is restored on the next enable.
 * The selected button is raised and enlarged, and the buttons are destroyed on disable and rebuilt
 * on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Palette : MonoBehaviour
{
    public Transform paletteHolder;
    public GameObject paletteItemTemplate;
    public GameObject scrollView;

    //preference keys
    private static string UserSelectedColorKey = "UserSelectedKey";
    private GameObject[] paletteItems;

    /// <summary>
    /// An index into this array is the colour index that HUD paints with and that is saved below.
    /// </summary>
    public Color[] paletteColors = new Color[]
        {
            new Color(0,0,0),
            new Color(1, 1, 1),
            new Color(0.894117647f, 0.894117647f, 0.894117647f),
            new Color(0.533333333f, 0.533333333f, 0.533333333f),
            new Color(0.133333333f, 0.133333333f, 0.133333333f),
            new Color(1.0f, 0.654901961f, 0.819607843f),
            new Color(0.908039216f, 0      , 0      ),
            new Color(0.898039216f, 0.584313725f, 0      ),
            new Color(0.627450980f, 0.415686275f, 0.258823529f),
            new Color(0.898039216f, 0.850980392f, 0      ),
            new Color(0.580392157f, 0.878431373f, 0.266666667f),
            new Color(0.007843137f, 0.745098039f, 0.003921569f),
            new Color(0            , 0.827450980f, 0.866666667f),
            new Color(0            , 0.513725490f, 0.780392157f),
            new Color(0            , 0            , 0.917647059f),
            new Color(0.811764706f, 0.431372549f, 0.894117647f),
            new Color(0.509803922f, 0            , 0.501960784f)
        };

    public static Palette Instance { get; private set; }

    int LastColorSelected
    {
        get
        {
            // With nothing saved, index 3 is selected.
            return PlayerPrefs.GetInt(UserSelectedColorKey, 3);
        }
        set
        {
            PlayerPrefs.SetInt(UserSelectedColorKey, value);
        }
    }

    public int currentSelectedColorIndex { get; private set; }
    public Color currentSelectedColor { get; private set; }

    /// <summary>
    /// Called after any palette button is clicked, once the selection has been applied.
    /// </summary>
    public static UnityAction onColorSelected_Listener = null;

    void OnEnable()
    {
        Instance = this;
        // Stays black only until CreateAllPaletteColors selects the saved index.
        currentSelectedColor = Color.black;
        CreateAllPaletteColors();
    }

    void OnDisable()
    {
        DestroyAllPaletteColors();
    }

    void CreateAllPaletteColors()
    {
        paletteItems = new GameObject[paletteColors.Length];
        paletteItemTemplate.SetActive(false);
        for (int i = 0; i < paletteColors.Length; i++)
        {
            var newColorItem = GameObject.Instantiate(paletteItemTemplate, paletteItemTemplate.transform.parent, false);
            newColorItem.SetActive(true);
            newColorItem.name = "Palette_Color_Item_" + i;
            newColorItem.GetComponent<Image>().color = paletteColors[i];
            // Copies the loop variable so each click handler captures its own index instead of the
            // shared one.
            int index = i;
            var button = newColorItem.GetComponent<Button>();
            button.onClick.AddListener(() => {
                OnColorSelected(index);
                if (onColorSelected_Listener != null)
                {
                    onColorSelected_Listener();
                }
            });
            paletteItems[i] = newColorItem;
        }
        OnColorSelected(LastColorSelected);
    }

    void OnColorSelected(int _colorIndex)
    {
        currentSelectedColorIndex = _colorIndex;
        currentSelectedColor = paletteColors[_colorIndex];
        LastColorSelected = _colorIndex;
        // Every child is reset first, so only the new selection stays raised.
        for (int i = 0; i < paletteHolder.childCount; i++)
        {
            var child = paletteHolder.GetChild(i) as RectTransform;
            child.anchoredPosition3D = new Vector3(child.anchoredPosition3D.x, child.anchoredPosition3D.y, 0);
            child.localScale = Vector3.one;
        }
        // The offset of one skips paletteHolder's first child, which matches the clones only when
        // that child is the hidden template and the clones follow in order.
        var selectedItem = paletteHolder.GetChild(_colorIndex + 1) as RectTransform;
        selectedItem.anchoredPosition3D = new Vector3(selectedItem.anchoredPosition3D.x, selectedItem.anchoredPosition3D.y, -1);
        selectedItem.localScale = Vector3.one * 1.15f;
    }

    void DestroyAllPaletteColors()
    {
        if(paletteItems == null) { return; }
        // Clearing the items here means the next OnEnable rebuilds them without doubling the
        // buttons.
        for (int i = paletteItems.Length - 1; i >= 0; i--)
        {
            GameObject.DestroyObject(paletteItems[i]);
        }
        paletteItems = null;
    }

    public void DisablePaletteSelection()
    {
        // Deactivating the object runs OnDisable, so the buttons are destroyed; enabling it again
        // rebuilds them.
        gameObject.SetActive(false);
    }

    public void EnablePaletteSelection()
    {
        gameObject.SetActive(true);
    }

    public void LateUpdate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Hides every child while the timer blocks painting.
            transform.GetChild(i).gameObject.SetActive(!Timer.Instance.isBlocked);
        }
    }
}
