using Newtonsoft.Json.Linq;

// 서버 응답을 받는 데이터 매니저
public interface IDataManager
{
	/// <summary>
	/// Both methods take the server response as a JSON object.
	/// </summary>
	bool SetValue(JObject json);
	void RefreshData(JObject json);
}
