using UnityEngine;

public class MSArrangeYPos : MonoBehaviour
{
	// 노트 카메라
	public Transform noteCamera;

	// 노트 궤도 카메라
	public Transform notePathCamera;

	// 노트 카메라 Vector 값
	Vector3 noteCamVec3;

	// 노트 궤도 카메라 Vector 값
	Vector3 notePathCamVec3;

	// 기본 해상도 320x480 의 yPos 값
	float _320x480ResYPos = 2.17f;

	// 기준 해상도 750x1334 의 yPos 값
	// 최종 y 좌표를 구할때 사용한다.
	float _750x1334ResYPos = 2.42f;

	// Use this for initialization
	void Start ()
	{
		// 최종 y값을 구하기 위해선 기본 해상도와 기준 해상도의 y값의 간격을 구해야 한다.
		float interval_Y = _750x1334ResYPos - _320x480ResYPos;

		// 기본 해상도 ( 320.0f / 480.0f )
		float baseRes = 320.0f / 480.0f;

		// 현재 단말기 해상도
		float currentRes = (float)Screen.width / (float)Screen.height;

		// 결과
		float resultRes = baseRes - currentRes;

		// 기본 해상도와 기준 해상도( 750 / 1334 )의 비율 차이.
		float heightRes = baseRes - 0.5622189f;

		// Linear in aspect ratio: at 320/480 the result is 0 (y 2.17); at 750/1334 resultRes
		// equals heightRes, giving 0.25 (y 2.42); taller screens extrapolate further.
		float result = ( interval_Y * resultRes ) / heightRes;

		// 최종 y 값을 구한다.
		float finalYPos = _320x480ResYPos + result;

		noteCamVec3 = new Vector3( 0.0f, finalYPos, -6.5f );
		// The path camera gets only the offset, not the base y.
		notePathCamVec3 = new Vector3( 0.0f, result, 0.0f );

		noteCamera.localPosition = noteCamVec3;
		notePathCamera.localPosition = notePathCamVec3;
	}

	void OnDestroy()
	{
		this.noteCamera		 = null;
		this.notePathCamera = null;
	}
}
