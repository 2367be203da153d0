/*
 * Camera controls used in play mode: a torch toggle, a front/back camera switch and a restart of
 * the effects on tracked objects. Init must run before Hide or SwitchCamera, because it fetches
 * the controller they use.
 */
using UnityEngine;
using Vuforia;

public class PlayModeView : AbstractUIView
{
    private bool _isFlashEnable = false;
	private VuforiaController _vuforiaController;
	
	public override void Init(object[] p)
	{
		_vuforiaController = AppController.Instance.VuforiaController;
	}
	
	public override void Show ()
	{
		gameObject.SetActive (true);
	}
	
	public override void Hide ()
	{
		// Leaves the camera in its default state for the next session: torch off and back camera
		// selected.
		CameraDevice.Instance.SetFlashTorchMode (false);

		if (CameraDevice.Instance.GetCameraDirection () == CameraDevice.CameraDirection.CAMERA_FRONT)
			_vuforiaController.SwitchCamera (CameraDevice.CameraDirection.CAMERA_BACK);

		gameObject.SetActive (false);
	}

	public override void UpdateView ()
	{
		
	}

	//EVENT METHODS
	public void SwitchFlash()
	{
        if (!_isFlashEnable)
        {
            CameraDevice.Instance.SetFlashTorchMode(true);
        }
        else
        {
            CameraDevice.Instance.SetFlashTorchMode(false);
        }
        // The torch state is tracked locally rather than read from the device.
        _isFlashEnable = !_isFlashEnable;
	}

	public void SwitchCamera()
	{
		if (CameraDevice.Instance.GetCameraDirection () == CameraDevice.CameraDirection.CAMERA_FRONT)
		{
			_vuforiaController.SwitchCamera (CameraDevice.CameraDirection.CAMERA_BACK);
		}
		else 
		{
			_vuforiaController.SwitchCamera (CameraDevice.CameraDirection.CAMERA_FRONT);
		}
	}

    public void RestartEffect ()
    {
        if (AppController.Instance.VuforiaController.trackables != null && AppController.Instance.VuforiaController.trackables.Count > 0)
        {
            foreach (var trackable in AppController.Instance.VuforiaController.trackables)
            {
                if (trackable.ObjectEffect != null)
                {
                    // Turning the object off and on again re-runs its OnDisable and OnEnable, so
                    // components that start on enable begin again.
                    trackable.ObjectEffect.SetActive (false);
                    trackable.ObjectEffect.SetActive (true);
                }
            }
        }
    }

    private void Update()
    {
    }

}
