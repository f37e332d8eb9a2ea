using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class UserTask : ApiEntity
    {
        public UserTask()
        {
            Data = new List<JournalImage>();
            Notes = new List<JournalNote>();
            PriorNotificationMinutes = 60;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the title for this task.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the optional description for this task.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the timestamp the task is available.
        /// Null or in the past, the task is immediately available.  In the future, the task is not yet available.
        /// </summary>
        public DateTime? AvailableTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the timestamp the task is due.
        /// If an AvailableTimestamp exists, should come after it.
        /// Null indicates task does not "expire" in a due sense.
        /// </summary>
        public DateTime? DueTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the timestamp the task was started.
        /// This is set by the customer.
        /// </summary>
        public DateTime? StartedTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the timestamp the task was completed.
        /// This is set by the customer.
        /// </summary>
        public DateTime? CompletedTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the duration of the activuty.
        /// This is set by the customer.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Gets or sets the total number of seconds the task took to complete.
        /// </summary>
        public int? DurationSeconds { get; set; }

        /// <summary>
        /// Gets or sets the number of minutes prior to the AvailableTimestamp the user should be notified the task is available.
        /// </summary>
        public int PriorNotificationMinutes { get; set; }

        /// <summary>
        /// Gets or sets the priotity configured for this task.
        /// Priority can be used to determine sort order
        /// </summary>
        [Required]
        public byte Priority { get; set; }

        /// <summary>
        /// Gets an indicator that the task is complete.
        /// </summary>
        public bool IsCompleted => CompletedTimestamp.HasValue;

        /// <summary>
        /// Gets an indicator that the task is pastdue.
        /// </summary>
        public bool IsPastDue => DueTimestamp < DateTime.UtcNow && !IsCompleted;

        /// <summary>
        /// Gets the "Status" based on the timestamps (Complete, Open, PastDue, Started, or Upcomming).
        /// </summary>
        public UserTaskStatus Status
        {
            get
            {
                if (IsCompleted)
                {
                    return UserTaskStatus.Complete;
                }

                if (StartedTimestamp != null)
                {
                    return UserTaskStatus.Started;
                }

                if (AvailableTimestamp != null)
                {
                    if (AvailableTimestamp.Value > DateTime.UtcNow)
                    {
                        return UserTaskStatus.Upcomming;
                    }
                }

                if (DueTimestamp != null)
                {
                    if (DueTimestamp.Value < DateTime.UtcNow)
                    {
                        return UserTaskStatus.PastDue;
                    }
                }

                return UserTaskStatus.Open;
            }
        }

        /// <summary>
        /// Gets or sets the owning organization
        /// </summary>
        public int OrganizationId { get; set; }

        /// <summary>
        /// Gets or sets the owning organization;
        /// </summary>
        public virtual Organization Organization { get; set; }

        /// <summary>
        /// Gets or sets the requesting customer id.
        /// </summary>
        [Required]
        public int RequestedCustomerId { get; set; }

        /// <summary>
        /// Gets or sets the requesting customer.
        /// </summary>
        public virtual Customer RequestedCustomer { get; set; }

        /// <summary>
        /// Gets or sets the assigned customer id.
        /// Null is fine, leaves them open to all customers in the same Workgroup/Organization.
        /// </summary>
        public int? AssignedCustomerId { get; set; }

        /// <summary>
        /// Gets or sets the assigned customer.
        /// </summary>
        public virtual Customer AssignedCustomer { get; set; }

        /// <summary>
        /// Gets or sets the completing customer id.
        /// </summary>
        public int? CompletedCustomerId { get; set; }

        /// <summary>
        /// Gets or sets the completing customer.
        /// </summary>
        public virtual Customer CompletedCustomer { get; set; }

        /// <summary>
        /// Gets or sets the associated room
        /// </summary>
        public int? RoomId { get; set; }

        /// <summary>
        /// Gets or sets the associated room
        /// </summary>
        public virtual Room Room { get; set; }

        /// <summary>
        /// Gets or sets the collection of notes entered by the user against the task.
        /// </summary>
        public virtual ICollection<JournalNote> Notes { get; set; }

        /// <summary>
        /// Gets or sets the collection of JournalImages associated with the task.
        /// </summary>
        public virtual ICollection<JournalImage> Data { get; set; }
        #endregion

        /// <summary>
        /// Completes the task.
        /// </summary>
        /// <param name="dateTime">The completion timestamp.</param>
        /// <param name="customerId">The completing customer Id.</param>
        public void CompleteTask(DateTime dateTime, int customerId)
        {
            CompletedTimestamp = dateTime;
            CompletedCustomerId = customerId;
            if (StartedTimestamp != null)
            {
                DurationSeconds = (int)CompletedTimestamp.Value.Subtract(StartedTimestamp.Value).TotalSeconds;
            }
        }

        public Dictionary<string, object> GenerateNotificationView()
        {
            var notificationView = new Dictionary<string, object>();
            notificationView.Add("Id", Id);
            notificationView.Add("Guid", Guid);
            notificationView.Add("Priority", Priority);
            notificationView.Add("Title", Title);
            notificationView.Add("Description", Description);
            if (DueTimestamp != null)
            {
                notificationView.Add("DueTimestamp", DueTimestamp.Value);
            }
            return notificationView;
        }
    }
}
