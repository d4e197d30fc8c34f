// Drives one animated value from an animation item's setting (CydeRel.animationInfo JSON), one step per timer tick:
// the current value is the base (org) value plus a value moving between begValue and endValue.
using System;
using System.Text.Json;
using CydeRel;

namespace EffectConfigModule.SettingHelp
{
    public class AnimationDefault
    {
        int _interval;
        animationInfo _setting = new animationInfo();
        double _orgValue = 0;
        /// <summary>Where the value stands between begValue (0) and endValue (1).</summary>
        double _pos = 0;
        int _direction = 1;

        /// <summary>interval: the milliseconds between two NextTick calls.</summary>
        public AnimationDefault(int interval)
        {
            _interval = interval;
        }

        public bool IsPowerOn()
        {
            return _setting.loopType != 0;
        }

        /// <summary>Takes the setting and starts again from its initValue; text that is no setting is ignored.</summary>
        public void SetAnimationSetting(string value)
        {
            try
            {
                var setting = JsonSerializer.Deserialize<animationInfo>(value);
                if (setting == null)
                    return;
                _setting = setting;
                double span = _setting.endValue - _setting.begValue;
                _pos = span == 0 ? 0 : Math.Clamp((_setting.initValue - _setting.begValue) / span, 0, 1);
                _direction = 1;
            }
            catch
            {
            }
        }

        public void SetOrgValue(double value)
        {
            _orgValue = value;
        }

        public double GetOrgValue()
        {
            return _orgValue;
        }

        public double GetCurValue()
        {
            return _orgValue + _setting.begValue + (_setting.endValue - _setting.begValue) * _pos;
        }

        /// <summary>One step: speedMode 0 moves speed units a second, else the whole way in totalTime ms. At the end
        /// loopType 2 turns back, any other starts again from begValue.</summary>
        public void NextTick()
        {
            double span = Math.Abs(_setting.endValue - _setting.begValue);
            if (span == 0)
                return;
            double step = _setting.speedMode == 0 ? _setting.speed * _interval / 1000.0 / span
                : (_setting.totalTime > 0 ? _interval / _setting.totalTime : 1);
            _pos += step * _direction;
            if (_setting.loopType == 2)
            {
                if (_pos >= 1) { _pos = 2 - _pos; _direction = -1; }
                if (_pos <= 0) { _pos = -_pos; _direction = 1; }
                _pos = Math.Clamp(_pos, 0, 1);
            }
            else if (_pos >= 1)
            {
                _pos -= Math.Floor(_pos);
            }
        }
    }
}
