// Stand-in for the Plugin.Permissions package: permission checks and requests, answered by the user of the stand-in phone.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(string name) => Name = name;

        public string Name { get; }
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base("Camera")
        {
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        readonly Dictionary<string, PermissionStatus> statuses = new Dictionary<string, PermissionStatus>();
        TaskCompletionSource<PermissionStatus> answer;

        /// <summary>The permission the phone is asking the user for ("Camera"), or null.</summary>
        public string PendingRequest { get; private set; }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            // The status is Unknown until Answer records one, in this stub, where the real plugin
            // asks the operating system.
            return Task.FromResult(StatusOf(new T().Name));
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            var name = new T().Name;
            if (StatusOf(name) == PermissionStatus.Granted)
            {
                return Task.FromResult(PermissionStatus.Granted);
            }

            PendingRequest = name;
            answer = new TaskCompletionSource<PermissionStatus>();
            // The task stays pending until Answer is called, in place of the system prompt the
            // real plugin shows.
            return answer.Task;
        }

        /// <summary>The user's answer to the pending question, remembered for later checks.</summary>
        public void Answer(bool granted)
        {
            var pending = answer;
            if (pending == null)
            {
                return;
            }

            var status = granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            statuses[PendingRequest] = status;
            PendingRequest = null;
            answer = null;
            pending.SetResult(status);
        }

        PermissionStatus StatusOf(string name) => statuses.TryGetValue(name, out var status) ? status : PermissionStatus.Unknown;
    }
}
