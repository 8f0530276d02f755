/*
 * Button that shows one background sprite and, when clicked, asks its manager to select the
 * background element at its stored index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgToolsButton : MonoBehaviour
{
    public Image image;
    
    private int _index;
    private BgToolsManager _bgToolsManager;

    public void Init(int index, Sprite sprite, BgToolsManager bgToolsManager)
    {
        _index = index;
        _bgToolsManager = bgToolsManager;
        image.sprite = sprite;
    }

    public void Click()
    {
        _bgToolsManager.SelectBackgroundElement(_index);
    }
}
