/*
 * Shows or hides one hint object, and ignores calls while no hint object is assigned.
 */
using UnityEngine;

public class PanelInteractiveHint : MonoBehaviour
{
    [SerializeField] private GameObject _objectHint;
    [SerializeField] private Animator _animator;

    public GameObject ObjectHint
    {
        get { return _objectHint; }
    }
    
    public void SetPanelVisible(bool isVisible)
    {
        if (_objectHint != null)
        {
            _objectHint.SetActive(isVisible);
        }
    }
}
