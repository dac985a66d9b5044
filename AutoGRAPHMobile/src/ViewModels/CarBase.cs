/*
 * Base for car list entries. InitCarBase stores the ManagerCarCellEvent that routes their cell
 * actions.
 */
namespace AutoGRAPHMobile.ViewModels
{
    public class CarBase
    {
        internal ManagerCarCellEvent managerEvent;

        internal virtual void InitCarBase(Account account, ManagerCarCellEvent managerEvent)
        {
            this.managerEvent = managerEvent;
        }
    }
}
