/*
 * Base record for one logged device event. It is stamped with the local time when built, and
 * subclasses supply the label text.
 */
using System;

public abstract class DeviceEvent {
    public int ID;
    public DeviceEventClass EventClass;
    public DateTime Timestamp;
    public int Priority;

    public Parameter Param;

    protected DeviceEvent(DeviceEventClass eventClass, int id, Parameter param) {
        Timestamp = DateTime.Now;
        ID = id;
        EventClass = eventClass;
        Param = param;
    }

    public abstract string formatLabel();

    /// <summary>
    /// Orders by Priority, then by Timestamp with the earlier event first, returning -1, 0 or 1 for
    /// use as a sort comparison.
    /// </summary>
    public int comparePriorities(DeviceEvent y) {
        if(this.Priority < y.Priority)
            return -1;
        if(this.Priority > y.Priority)
            return 1;

        if(this.Timestamp < y.Timestamp)
            return -1; // y.Timestamp > this.Timestamp

        if(this.Timestamp > y.Timestamp)
            return 1;

        return 0;
    }

    public string formatTimestamp() {
        // Day comes before month, and the year is left out.
        return Timestamp.ToString("dd/MM HH:mm:ss");
    }

    public virtual string formatHelp() {
        return string.Empty;
    }
};
