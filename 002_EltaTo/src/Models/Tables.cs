/*
 * Declares the row classes that sqlite-net maps to tables. Every class inherits TableRow, so each
 * table's only column is the auto-incrementing integer primary key Id.
 */
using SQLite;

namespace EltaTo.Models
{
	/// <summary>
	/// Tables that UberDatabase.CreateTables creates; each holds just its key.
	/// </summary>
	public abstract class TableRow
	{
		/// <summary>
		/// On Insert sqlite-net leaves Id out of the statement and writes the new rowid back into
		/// the object, so any Id a caller set beforehand is replaced.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	}

	/// <summary>
	/// None of these classes adds a property or a Table attribute, so sqlite-net names each table
	/// after its class, and renaming a class points it at a different table.
	/// </summary>
	public class AuditInfo : TableRow { }
	public class BusinessEntity : TableRow { }
	public class Contract : TableRow { }
	public class DallasFunctionList : TableRow { }
	public class Dispute : TableRow { }
	public class DispatchHeader : TableRow { }
	public class DispatchLine : TableRow { }
	public class DocumentList : TableRow { }
	public class DriverPerformanceMetrics : TableRow { }
	public class DriverPerformanceMetricsLine : TableRow { }
	public class DriverPerformanceMetricsRoot : TableRow { }
	public class DriverSchedule : TableRow { }
	public class DropAndHook : TableRow { }
	public class ExpenseDetail : TableRow { }
	public class Expense : TableRow { }
	public class AccessorialInvoice : TableRow { }
	public class ExpenseReport : TableRow { }
	public class FeedbackResult : TableRow { }
	public class FileModel : TableRow { }
	public class Function : TableRow { }
	public class GeneratedReport : TableRow { }
	public class Invoice : TableRow { }
	public class Job : TableRow { }
	public class Meta : TableRow { }
	public class OperationalEvent : TableRow { }
	public class PairInfo : TableRow { }
	public class Pairing : TableRow { }
	public class PayStatement : TableRow { }
	public class PaycheckDetail : TableRow { }
	public class PaycheckDetailEvent : TableRow { }
	public class PayPeriodHistory : TableRow { }
	public class PayType : TableRow { }
	public class Permission : TableRow { }
	public class PermissionResult : TableRow { }
	public class Pickup : TableRow { }
	public class Report : TableRow { }
	public class SimpleImage : TableRow { }
	public class Transaction : TableRow { }
	public class Trouble : TableRow { }
	public class TroubleSource : TableRow { }
	public class Truck : TableRow { }
	public class TruckInspection : TableRow { }
	public class User : TableRow { }
	public class UserPreference : TableRow { }
	public class UserRole : TableRow { }
	public class WorkOrder : TableRow { }
	public class ErrorLog : TableRow { }
}
