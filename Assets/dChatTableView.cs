using UnityEngine;

// 채팅 목록 (스크롤 content 위에 붙는다): 셀을 차례로 아래에 쌓는다.
public class dChatTableView : MonoBehaviour
{
	public void Init()
	{
		// Destroy is deferred to the end of the frame, so old cells still count as children until
		// then.
		foreach (Transform cell in transform)
			Destroy(cell.gameObject);
	}

	public void AddCell(GameObject cell)
	{
		// false keeps the cell's local layout instead of its world position.
		cell.transform.SetParent(transform, false);
	}
}
