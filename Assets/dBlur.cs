using UnityEngine;

// 카메라 블러 이미지 효과. 여기에는 렌더러가 없으므로 렌더 결과에 손대지 않는다.
public class dBlur : MonoBehaviour
{
}
