/*
 * Platform local notifications for each transaction receipt: setup, create, remove one, or clear
 * all.
 */
using EltaTo.Models;

namespace EltaTo.Interfaces
{
	public interface INotificationService
	{
		void Initialize();
		void CreateLocalNotification(TransactionReceipt receipt);
		void RemoveLocalNotification(TransactionReceipt receipt);
		void RemoveAllLocalNotifications();
	}
}
