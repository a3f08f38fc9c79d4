/*
 * Turns physical pad state into virtual buttons. VirtualPad maps each VButton value to an
 * rPadState bit mask, and four VButtonData snapshots (Trig, Scan, Free, Repeat) copy the pad's
 * masks on each Update. Queries test a button's mapped bits against a snapshot and fail while that
 * snapshot is marked Used, so code that consumes input blocks later readers in the same frame. Set
 * ORs extra bits into a snapshot, which lets touch controls inject presses that last until the
 * next Update overwrites Btn.
 */
using System;
using Alvanix.rLib;

namespace JaldaVel
{
    public class VButtonData
    {
        /// <summary>
        /// The same map array is shared by all four snapshots.
        /// </summary>
        rPadState[] _btnMap;
        public VButtonData(rPadState[] btnmap) { _btnMap = btnmap; }
        public rPadState Btn { get; set; }
        public bool Used { get; set; }

        /// <summary>
        /// False whenever Used. Otherwise true if any bit of the button's mapped mask is present.
        /// </summary>
        public bool Check(VButton btn)
        { return !Used && (Btn & _btnMap[(int)btn]) != 0; }
        /// <summary>
        /// Returns true for an empty list unless Used.
        /// </summary>
        public bool And(params VButton[] btns)
        {
            if (Used) return false;
            foreach (var btn in btns) if ((Btn & _btnMap[(int)btn]) == 0) return false;
            return true;
        }
        /// <summary>
        /// Returns false for an empty list.
        /// </summary>
        public bool Or(params VButton[] btns)
        {
            if (Used) return false;
            foreach (var btn in btns) if ((Btn & _btnMap[(int)btn]) != 0) return true;
            return false;
        }
        public void Set(VButton btn) { Btn |= _btnMap[(int)btn]; }
        public void Clear() { Btn = 0; Used = false; }
    }

    public class VirtualPad : rIBasicInput
    {
        /// <summary>
        /// Indexing by (int)btn requires the VButton values to run from 0 up to count-1.
        /// </summary>
        rPadState[] _btnMap = new rPadState[Enum.GetValues(typeof(VButton)).Length];
        public VirtualPad(rInputPad pad)
        {
            _pad = pad;
            // By default, each button gets its own bit, 1 << index.
            for (int i = 0; i < _btnMap.Length; ++i) _btnMap[i] = (rPadState)(1 << i);
            _btnMap[(int)VButton.NUMPAD0] = rPadState.Circle;
            _btnMap[(int)VButton.NUMPAD1] = rPadState.Triangle;
            _btnMap[(int)VButton.NUMPAD2] = rPadState.Cross;
            _btnMap[(int)VButton.NUMPAD3] = rPadState.Square;
            _btnMap[(int)VButton.NUMPAD4] = rPadState.RightTrigger;
            _btnMap[(int)VButton.NUMPAD5] = rPadState.Square;
            _btnMap[(int)VButton.NUMPAD6] = rPadState.RightTrigger;
            _btnMap[(int)VButton.NUMPAD7] = rPadState.LeftTrigger;
            _btnMap[(int)VButton.NUMPAD8] = rPadState.Select;
            _btnMap[(int)VButton.NUMPAD9] = rPadState.Start;
            _btnMap[(int)VButton.NUMPAD10] = rPadState.DPadUp;

            // These assignments override earlier ones, so NUMPAD0 ends up as Cross and NUMPAD2 as
            // Circle. Shared masks also mean that Fix and NUMPAD0, for example, test the same
            // physical button.
            _btnMap[(int)VButton.Fix] = rPadState.Cross;
            _btnMap[(int)VButton.Decide] = rPadState.Circle;
            _btnMap[(int)VButton.NUMPAD0] = rPadState.Cross;
            _btnMap[(int)VButton.NUMPAD2] = rPadState.Circle;

            Trig = new VButtonData(_btnMap);
            Scan = new VButtonData(_btnMap);
            Free = new VButtonData(_btnMap);
            Repeat = new VButtonData(_btnMap);
        }

        rInputPad _pad;
        //Two basic transition action
        /// <summary>
        /// get trigger button action that is fixed untill IVirtualPad.Update was performed.
        /// </summary>
        public VButtonData Trig { get; private set; }
        /// <summary>
        /// get scan button action that is fixed untill IVirtualPad.Update was performed.
        /// </summary>
        public VButtonData Scan { get; private set; }
        public VButtonData Free { get; private set; }
        public VButtonData Repeat { get; private set; }
        public float analogLeftX { get { return _pad.analogLeftX; } }
        public float analogLeftY { get { return _pad.analogLeftY; } }
        public float analogRightX { get { return _pad.AnalogRightX; } }
        public float analogRightY { get { return _pad.AnalogRightY; } }
        public bool Used
        {
            // Marks all four snapshots and forwards to the pad, so the consumed state survives the
            // next Update.
            set
            {
                Trig.Used = Scan.Used = Free.Used = Repeat.Used
                = value;
                _pad.Used = value;
            }
        }
        public float GetHoldTime(VButton btn) { return _pad.GetHoldTime(_btnMap[(int)btn]); }

        /// <summary>
        /// Update just after input update
        /// </summary>
        public void Update(float dlt)
        {
            // Replaces Btn outright, dropping any bits added through Set since the last Update.
            Trig.Btn = _pad.Trig;
            Scan.Btn = _pad.Scan;
            Free.Btn = _pad.Free;
            Repeat.Btn = _pad.Repeat;
            // Used comes back from the pad, so input consumed through this class stays consumed
            // after the copy.
            Trig.Used = Scan.Used = Free.Used = Repeat.Used = _pad.Used;
        }

        bool IsBasicTest(VButton vb)
        {
            // Accepting Trig or Repeat gives one action on the initial press, then more at the
            // pad's repeat rate while the button is held.
            return Trig.Check(vb) || Repeat.Check(vb);
        }
        public bool IsUp() { return IsBasicTest(VButton.Up); }
        public bool IsDown() { return IsBasicTest(VButton.Down); }
        public bool IsLeft() { return IsBasicTest(VButton.Left); }
        public bool IsRight() { return IsBasicTest(VButton.Right); }
        public bool IsDecide() { return IsBasicTest(VButton.Decide); }
        public bool IsCancel() { return IsBasicTest(VButton.Cancel); }

        public void Use() { this.Used = true; }
    }
}
