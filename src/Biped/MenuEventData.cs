/*
 * Holds a target menu, an event type, and an int and string parameter.
 */
namespace Biped {
public class MenuEventData
{
	// 消息目标
	public GameMenuType menuType;

	// 消息编号
	public MenuEventType evtType;

	// 参数
	public int nParam;
	public string strParam;
}
}
