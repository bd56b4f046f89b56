using System.Collections.Generic;

// dActionManager 의 입력 이벤트 목록: Exec 가 각 메시지를 그 파라미터 값과 함께 부른다.
[System.Serializable]
public class Delegate
{
	public List<DelegateMessage> events = new List<DelegateMessage>();

	public void Exec(object sender)
	{
		// Callbacks run in list order with each message's stored value. An empty list does
		// nothing, and a null callback throws.
		foreach (DelegateMessage message in events)
			message.callback(sender, message.parameter.value);
	}
}

public class DelegateMessage
{
	public System.Action<object, object> callback;
	public DelegateParameter parameter = new DelegateParameter();
}

public class DelegateParameter
{
	public object value;
	public System.Type type;

	public void SetValue(object newValue, System.Type newType)
	{
		value = newValue;
		type = newType;
	}
}
