/*
 * Declares the data-source and click contract a table view calls, plus enums for table layout type
 * and indicator style.
 */
using UnityEngine;

// dTableView 의 데이터 소스 / 이벤트 수신자
public interface dTableViewDelegate
{
	int GetCellCount();
	Rect GetCellRect();
	float GetCellHeight(int index);
	GameObject GetCell(int index);
	void FocusCellIndex(int index);
	void onCellClicked(dTableViewCell cell, int index);
}

public enum TableViewType
{
	NONE,
	VERTICAL_ONE,
	HORIZONTAL_ONE,
	GRID
}

public enum INDICATE_OPTIONS
{
	ColorTint,
	SpriteSwap
}
