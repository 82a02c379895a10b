// Stand-in for the framework's message and notification services, shown with MudBlazor's message box and snackbar.
using global::MudBlazor;
using Microsoft.AspNetCore.Components;

namespace Ixtetor.Vcp.AspNetCore.Components.Messages
{
    public interface IUiMessageService
    {
        Task Warn(string message);

        Task Error(MarkupString message);
    }

    public class MudUiMessageService(IDialogService dialogService) : IUiMessageService
    {
        public Task Warn(string message) => dialogService.ShowMessageBox("Warning", message);

        public Task Error(MarkupString message) => dialogService.ShowMessageBox("Error", message);
    }
}

namespace Ixtetor.Vcp.AspNetCore.Components.Notifications
{
    public interface IUiNotificationService
    {
        Task Success(string message);
    }

    public class MudUiNotificationService(ISnackbar snackbar) : IUiNotificationService
    {
        public Task Success(string message)
        {
            snackbar.Add(message, Severity.Success);
            return Task.CompletedTask;
        }
    }
}
