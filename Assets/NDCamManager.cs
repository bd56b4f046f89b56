/*
 * Wraps the Everyplay screen-recording and face-cam API behind a lazily created singleton that the
 * UI drives through Record, Switchcam, EditVideo and ShareVideo. Init must run before recording so
 * that Everyplay's static events reach the handlers here. Those handlers update the readiness and
 * recording flags and, when a recording stops, open the record popup and the sharing dialog.
 * Face-cam use depends on a permission flag that only the permission event sets, and CallBack lets
 * the caller react once that answer arrives.
 */
using UnityEngine;

public class NDCamManager
{
    // 싱글턴
    private static NDCamManager _instance = null;
    public static NDCamManager Instance
    {
        get
        {
            // Created on first access; later reads return the same instance.
            if (_instance == null)
            {
                _instance = new NDCamManager();
            }
            return _instance;
        }
    }

    // 변수
    private bool _isReady = false;

    public bool IsReady
    {
        get { return _isReady; }
    }

    private bool _isRecording = false;

    public bool IsRecording
    {
        get { return _isRecording; }
    }

    private bool _isCamRecording = false;

    // 생성자
    public NDCamManager()
    {
    }
    // 델리게이트
    public delegate void didCallBack();
    public didCallBack CallBack { get; set; }

    // 초기화
    public void Init()
    {
        dLog.Debug("Start NDCamManager");

        // The handlers attach to static events, so each Init needs a matching Release; calling
        // Init twice attaches every handler twice, and each event then runs it twice.
        Everyplay.ReadyForRecording += OnReadyForRecording;
        Everyplay.RecordingStarted += RecordingStartedDelegate;
        Everyplay.RecordingStopped += RecordingStoppedDelegate;
        Everyplay.FaceCamRecordingPermission += CheckFaceCamRecordingPermission;
    }
    // 종료
    public void Release()
    {
        dLog.Debug("Start OnDestroy");
        // Drops the caller's permission callback along with the event handlers.
        this.CallBack = null;
        Everyplay.ReadyForRecording -= OnReadyForRecording;
        Everyplay.RecordingStarted -= RecordingStartedDelegate;
        Everyplay.RecordingStopped -= RecordingStoppedDelegate;
        Everyplay.FaceCamRecordingPermission -= CheckFaceCamRecordingPermission;
    }

    // 카메라
    public bool Record()
    {
        NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.CAM_RECORD);
        // Returns false when the device cannot record; otherwise returns true only when this call
        // asked Everyplay to start, and false when it asked it to stop.
        this._isRecording = false;
        if (Everyplay.IsRecordingSupported())
        {
            if (!Everyplay.IsRecording())
            {
                // Set as soon as the start is requested, because RecordingStarted only logs; the
                // flag returns to false in RecordingStoppedDelegate.
                this._isRecording = true;
                Everyplay.StartRecording();
            }
            else
            {
                this._isRecording = false;
                Everyplay.StopRecording();
            }
        }

        return _isRecording;
    }
    // 비디오 편집
    public void EditVideo()
    {
        if (!Everyplay.IsRecording())
        {
            Everyplay.PlayLastRecording();
        }
    }
    // 스위치 캠
    public bool Switchcam()
    {
        // Read before toggling, so the caller gets the session state from before this call: true
        // means a running session was just stopped.
        bool result = Everyplay.FaceCamIsSessionRunning();
        if (this._isCamRecording)
        {
            if (Everyplay.FaceCamIsSessionRunning())
            {
                Everyplay.FaceCamStopSession();
            }
            else
            {
                Everyplay.FaceCamStartSession();
            }
        }
        else
        {
            // Without permission nothing is toggled; the answer arrives through
            // CheckFaceCamRecordingPermission, which stores it and fires CallBack.
            Everyplay.FaceCamRequestRecordingPermission();
        }
        return result;
    }
    // 공유
    public void ShareVideo()
    {
        if (!Everyplay.IsRecording())
        {
            Everyplay.ShowSharingModal();
        }
    }


    public void OnReadyForRecording(bool enabled)
    {
        dLog.Debug("Recording is Ready : " + enabled);
        this._isReady = enabled;
    }
    public void RecordingStartedDelegate()
    {
        dLog.Debug("Recording was started");
    }
    public void RecordingStoppedDelegate()
    {
        dLog.Debug("Recording ended");
        this._isRecording = false;
        // After any stop, the record popup is added to the dialog canvas and Everyplay's sharing
        // dialog opens.
        NDRecordPopup popup = NDUIManager.Instance.FindView<NDRecordPopup>("NDRecordPopup") as NDRecordPopup;
        popup.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);

        Everyplay.SetMetadata("temp", 0);
        Everyplay.ShowSharingModal();

    }
    private void CheckFaceCamRecordingPermission(bool granted)
    {
        this._isCamRecording = granted;
        if (this.CallBack != null)
        {
            this.CallBack();
        }
    }
}
