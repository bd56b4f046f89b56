using UnityEngine.UI;

// 프로젝트 공용 버튼
public class dButton : Button
{
}
