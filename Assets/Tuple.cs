// 값 세 개를 묶는 가변 튜플 (System.Tuple 과 다름)
public class Tuple<T1, T2, T3>
{
	/// <summary>
	/// Unlike System.Tuple, every value here stays settable after construction.
	/// </summary>
	public T1 First { get; set; }
	public T2 Second { get; set; }
	public T3 Third { get; set; }
}
