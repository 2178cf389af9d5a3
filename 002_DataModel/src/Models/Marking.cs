/*
 * Keeps one judge's mark values in backing fields and raises PropertyChanged through the Set
 * helper, which ignores a write of an equal value, so listeners hear only real changes. The links,
 * Id, MarkingComponent and Created are plain auto-properties and raise nothing. The four-argument
 * constructor chains to the parameterless one, which stamps Created.
 */
using System;
using System.ComponentModel;

namespace DataModel.Models
{
    /// <summary>
    /// One mark of one judge for one participant in one round (and dance). Mark holds crosses or
    /// places, Mark20 and MarkA to MarkE the scores of the judging systems; MarkingComponent tells
    /// which component a score belongs to. Changes of the marks are announced so that sums shown
    /// beside them can follow.
    /// </summary>
    public class Marking : INotifyPropertyChanged
    {
        private int mark;
        private double mark20;
        private double markA;
        private double markB;
        private double markC;
        private double markD;
        private double markE;
        private bool hasError;

        public Marking()
        {
            this.Created = DateTime.Now;
        }

        /// <summary>
        /// Chains to the parameterless constructor so Created is stamped first; none of the
        /// arguments is checked for null.
        /// </summary>
        public Marking(Participant participant, Round round, Dance dance, Official judge)
            : this()
        {
            this.Participant = participant;
            this.Round = round;
            this.Dance = dance;
            this.Judge = judge;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        public virtual Participant Participant { get; set; }

        public virtual Round Round { get; set; }

        public virtual Official Judge { get; set; }

        public virtual Dance Dance { get; set; }

        public int Mark
        {
            get { return this.mark; }
            set { this.Set(ref this.mark, value, nameof(this.Mark)); }
        }

        public double Mark20
        {
            get { return this.mark20; }
            set { this.Set(ref this.mark20, value, nameof(this.Mark20)); }
        }

        public double MarkA
        {
            get { return this.markA; }
            set { this.Set(ref this.markA, value, nameof(this.MarkA)); }
        }

        public double MarkB
        {
            get { return this.markB; }
            set { this.Set(ref this.markB, value, nameof(this.MarkB)); }
        }

        public double MarkC
        {
            get { return this.markC; }
            set { this.Set(ref this.markC, value, nameof(this.MarkC)); }
        }

        public double MarkD
        {
            get { return this.markD; }
            set { this.Set(ref this.markD, value, nameof(this.MarkD)); }
        }

        public double MarkE
        {
            get { return this.markE; }
            set { this.Set(ref this.markE, value, nameof(this.MarkE)); }
        }

        /// <summary>
        /// Unlike the mark values, MarkingComponent raises no change event, so listeners are not
        /// told when it changes.
        /// </summary>
        public int MarkingComponent { get; set; }

        public bool HasError
        {
            get { return this.hasError; }
            set { this.Set(ref this.hasError, value, nameof(this.HasError)); }
        }

        public DateTime Created { get; set; }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // Equals boxes both values and compares them by value. For example, setting MarkA from
            // 7.5 to 7.5 returns here without an event, while setting it from 7.5 to 7.25 stores
            // the new value and raises "MarkA".
            if (Equals(field, value))
            {
                return;
            }

            // The field is written before the event, so handlers that read the property see the
            // new value.
            field = value;
            // With no subscriber, the null-conditional call skips the whole invocation, including
            // creating the args.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
