// 값 두 개를 묶는 가변 쌍
public class Pair<T1, T2>
{
	/// <summary>
	/// Mutable: everyone holding the same instance sees writes to First and Second.
	/// </summary>
	public T1 First { get; set; }
	public T2 Second { get; set; }

	public Pair()
	{
	}

	public Pair(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}
}
