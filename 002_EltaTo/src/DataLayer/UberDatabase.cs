/*
 * Opens the app's single shared SQLite connection and makes sure a table exists for each model
 * type listed. Initialize builds Instance from DatabasePath on the first call and runs
 * CreateTables on it. It then sets Initialized, which UberDatabaseAsync reads and writes through
 * its own property.
 */
using SQLite;

using EltaTo.Models;
using EltaTo.Utilities;
using EltaTo.Interfaces;

namespace EltaTo.DataLayer
{
	public partial class UberDatabase : SQLiteConnection
	{
	    /// <summary>
	    /// Call this before using Instance. It only builds the connection when none exists yet, so
	    /// it can be called again from each page.
	    /// </summary>
	    public static void Initialize()
	    {
			UberConsole.WriteLine(UberDatabase.DatabasePath);
			//no need to create again across pages
			if(Instance == null)
			{
				// CreateTables runs only on this first-time path. A later call reuses the existing
				// Instance and skips table creation.
				Instance = new UberDatabase(UberDatabase.DatabasePath);
		        Instance.CreateTables();
			}

			// This is set on every call, even when Instance already existed, so it records that
			// Initialize has run at least once.
			Initialized = true;
	    }
	        
	    /// <summary>
	    /// sqlite-net's CreateTable creates a table only when it is missing, so this can run
	    /// against an existing database file. A new model type needs its own line here, or reads
	    /// and writes of that type fail for lack of a table.
	    /// </summary>
	    public void CreateTables()
	    {
	        CreateTable<AuditInfo>();
	        CreateTable<BusinessEntity>();
	        CreateTable<Contract>();
	        CreateTable<DallasFunctionList>();
	        CreateTable<Dispute>();
	        CreateTable<DispatchHeader>();
	        CreateTable<DispatchLine>();
	        CreateTable<DocumentList>();
	        CreateTable<DriverPerformanceMetrics>();
	        CreateTable<DriverPerformanceMetricsLine>();
	        CreateTable<DriverPerformanceMetricsRoot>();
	        CreateTable<DriverSchedule>();
	        CreateTable<DropAndHook>();
	        CreateTable<ExpenseDetail>();
	        CreateTable<Expense>();
	        CreateTable<AccessorialInvoice>();
	        CreateTable<ExpenseReport>();
	        CreateTable<FeedbackResult>();
	        CreateTable<FileModel>();
	        CreateTable<Function>();
	        CreateTable<GeneratedReport>();
	        CreateTable<Invoice>();
	        CreateTable<Job>();
	        CreateTable<Meta>();
	        CreateTable<OperationalEvent>();
	        CreateTable<PairInfo>();
	        CreateTable<Pairing>();
	        CreateTable<PayStatement>();
	        CreateTable<PaycheckDetail>();
	        CreateTable<PaycheckDetailEvent>();
	        CreateTable<PayPeriodHistory>();
	        CreateTable<PayType>();
	        CreateTable<Permission>();
	        CreateTable<PermissionResult>();
	        CreateTable<Pickup>();
	        CreateTable<Report>();
	        CreateTable<SimpleImage>();
	        CreateTable<Transaction>();
	        CreateTable<TransactionReceipt>();
	        CreateTable<Trouble>();
	        CreateTable<TroubleSource>();
	        CreateTable<Truck>();
	        CreateTable<TruckInspection>();
	        CreateTable<User>();
	        CreateTable<UserPreference>();
	        CreateTable<UserRole>();
	        CreateTable<WorkOrder>();
	        CreateTable<ErrorLog>();
	        CreateTable<ConfigurationArchive>();
	        CreateTable<UserSearchWord>();
	    }
	}
}
