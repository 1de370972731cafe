namespace Brireria.UI.Schedule.Models { public class ScheduleModel {} public class ScheduleThumb {} public class ScheduleDropHandler{} }
