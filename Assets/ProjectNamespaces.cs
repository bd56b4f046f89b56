// 파일들이 using 하지만 아무것도 담지 않는 프로젝트 네임스페이스
namespace dUtil { }
namespace dEngine { }
namespace UI { }
namespace MTask { }
namespace ND.Scenes.Master { }
namespace ND.UI { }
namespace ND.APIList { }
namespace ND.Scenes.Airport { }
