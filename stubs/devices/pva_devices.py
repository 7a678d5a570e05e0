#!/usr/bin/env python3
"""Stand-in for PVA's serial devices: the IV measurement unit behind its USB wireless dongle
("mh"), the wireless sensor dongle with an irradiance and a temperature sensor ("sensor") and the
Megger insulation tester with its stored tests ("megger"). Each device is a pseudo-terminal;
DIR/mh, DIR/sensor and DIR/megger link to them, for the program's port settings. Mono's
SerialPort opens a pseudo-terminal only with ptyshim.c preloaded (see README).

Wire format: ASCII lines ending in '\\n', fields split by one space, numbers in invariant form.
  program -> any dongle: ID?                 -> ID MH|SENSOR <version>
  program -> mh dongle:  STATUS?             -> STATUS <hex status word> <unit version|-> <battery V|->
                         CF? | CF <12 factors> -> CF <mac> <12 factors>  (the unit's conversion factors)
                         SWEEP               -> after sweep_ms: DATA <hiI 0|1> <hiV 0|1> <i,v> ...
                                                (raw ADC counts; value = alpha * counts + beta)
                         errors              -> ERR <command> <reason>
  sensor dongle -> program, every period_ms:  IRR <mV> <signal 0-100> and TEMP <deg C> <signal>
  program -> megger:     ID?                 -> ID MEGGER <version>
                         DUMP                -> one line every record_ms per stored test:
                                                REC <no> <yyyy-mm-ddThh:mm:ss> <test V> <insulation MOhm> <duration s>
                                                then END <count>; any line received stops a dump

Settings are key=value words, given on the command line and as lines on standard input while
running; after the start and after each input line one JSON line goes to standard output with
the links and the curve the unit would now measure (isc, voc, imp, vmp, pmax). The program ends
at the end of its input. The sweep is computed from a single-diode model of `modules` modules in
series times `strings` in parallel at cell temperature t and irradiance g; the sensors report g
(as the reference cell's output, g * sensitivity / 1000 mV) and t. The tester holds one test per
voltage of `megger_tests`, the first at `first_test` and one every `test_interval` s, each passing
`leakage` uA through the insulation (resistance = test voltage / leakage).
"""
import datetime, json, math, os, pty, select, sys, tempfile, time, tty

S = dict(unit=1, dongle_version='2.3.1', unit_version='2.3.0', flags=0, battery=3.3,
         mac='00:1A:2B:3C:4D:5E', modules=12, strings=1, cells=60, isc=9.5, voc=38.0, n=1.2,
         rs=0.3, rsh=300.0, alpha=0.0005, beta=-0.003, g=1000.0, t=25.0, points=100, sweep_ms=300,
         sensor_version='2.1.0', irr_sensor=1, temp_sensor=1, sensitivity=30.0, signal=80,
         period_ms=500, lva=0.01, lvb=0.0, hva=0.25, hvb=0.0, lca=0.001, lcb=0.0, hca=0.005,
         hcb=0.0, taa=0.1, tab=-50.0, tpa=0.1, tpb=-50.0, megger=1, megger_version='1.4',
         megger_tests='250,500,1000', leakage=0.5, first_test='2024-05-02T09:00:00', test_interval=600,
         test_s=60, record_ms=20)
CF_KEYS = ['lva', 'lvb', 'hva', 'hvb', 'lca', 'lcb', 'hca', 'hcb', 'taa', 'tab', 'tpa', 'tpb']
CONNECTED, IN_PROGRESS = 0x0001, 0x0002
stored_cf = None      # factors the program wrote into the unit; the hardware keeps S's
sweep_end = None
dump = []             # lines of a DUMP still to send, one every record_ms
dump_next = None
ADC_MAX = 4095


def apply(words):
    global stored_cf
    for word in words:
        key, value = word.split('=', 1)
        old = S[key]
        S[key] = int(value, 0) if isinstance(old, int) else float(value) if isinstance(old, float) else value
        if key in CF_KEYS:
            stored_cf = None


def module():
    """Photocurrent, saturation current and modified ideality (V) of one module."""
    dt = S['t'] - 25
    a = S['n'] * S['cells'] * 1.380649e-23 * (S['t'] + 273.15) / 1.602176634e-19
    isc_t = S['isc'] * (1 + S['alpha'] * dt)
    i0 = isc_t / math.expm1(S['voc'] * (1 + S['beta'] * dt) / a)
    return isc_t * S['g'] / 1000, i0, a


def current(v):
    """String current at string voltage v: I = Iph - I0 (exp((V + I Rs)/a) - 1) - (V + I Rs)/Rsh."""
    iph, i0, a = module()
    vm = v / S['modules']
    lo, hi = -iph - 1, iph
    for _ in range(60):
        i = (lo + hi) / 2
        vd = vm + i * S['rs']
        if iph - i0 * math.expm1(vd / a) - vd / S['rsh'] - i > 0:
            lo = i
        else:
            hi = i
    return S['strings'] * (lo + hi) / 2


def curve():
    iph, i0, a = module()
    lo, hi = 0.0, S['modules'] * a * math.log1p(iph / i0)
    for _ in range(60):
        lo, hi = ((lo + hi) / 2, hi) if current((lo + hi) / 2) > 0 else (lo, (lo + hi) / 2)
    voc, (l, h) = lo, (0.0, lo)
    for _ in range(80):
        m1, m2 = l + (h - l) / 3, h - (h - l) / 3
        l, h = (m1, h) if m1 * current(m1) < m2 * current(m2) else (l, m2)
    vmp = (l + h) / 2
    imp = current(vmp)
    return dict(isc=current(0.0), voc=voc, vmp=vmp, imp=imp, pmax=vmp * imp)


def counts(x, alpha, beta):
    return max(0, min(ADC_MAX, round((x - beta) / alpha)))


def sweep_line():
    c = curve()
    hi_v = c['voc'] > ADC_MAX * S['lva'] + S['lvb']
    hi_i = c['isc'] > ADC_MAX * S['lca'] + S['lcb']
    va, vb = (S['hva'], S['hvb']) if hi_v else (S['lva'], S['lvb'])
    ia, ib = (S['hca'], S['hcb']) if hi_i else (S['lca'], S['lcb'])
    samples = []
    for k in range(S['points']):
        v = c['voc'] * k / (S['points'] - 1)
        samples.append('%d,%d' % (counts(current(v), ia, ib), counts(v, va, vb)))
    return 'DATA %d %d %s' % (hi_i, hi_v, ' '.join(samples))


def cf_line():
    return 'CF %s %s' % (S['mac'], ' '.join(repr(float(x)) for x in (stored_cf or [S[k] for k in CF_KEYS])))


def mh_answer(line):
    global stored_cf, sweep_end
    cmd = line.split(' ')
    if cmd[0] == 'ID?':
        return 'ID MH ' + S['dongle_version']
    if cmd[0] == 'STATUS?':
        if not S['unit']:
            return 'STATUS 0000 - -'
        word = CONNECTED | S['flags'] | (IN_PROGRESS if sweep_end else 0)
        return 'STATUS %04X %s %.3f' % (word, S['unit_version'], S['battery'])
    if not S['unit']:
        return 'ERR %s NOUNIT' % cmd[0]
    if cmd[0] == 'CF?':
        return cf_line()
    if cmd[0] == 'CF' and len(cmd) == 13:
        stored_cf = [float(x) for x in cmd[1:]]
        return cf_line()
    if cmd[0] == 'SWEEP':
        if sweep_end:
            return 'ERR SWEEP BUSY'
        sweep_end = time.monotonic() + S['sweep_ms'] / 1000
        return None
    return 'ERR %s UNKNOWN' % cmd[0]


def megger_answer(line):
    global dump, dump_next
    dump, dump_next = [], None
    if not S['megger']:
        return None
    if line == 'ID?':
        return 'ID MEGGER ' + S['megger_version']
    if line == 'DUMP':
        first = datetime.datetime.fromisoformat(S['first_test'])
        volts = [float(v) for v in S['megger_tests'].split(',') if v]
        for k, v in enumerate(volts):
            when = first + datetime.timedelta(seconds=k * S['test_interval'])
            dump.append('REC %d %s %g %g %d' % (k + 1, when.isoformat(), v, v / S['leakage'], S['test_s']))
        dump.append('END %d' % len(volts))
        dump_next = time.monotonic() + S['record_ms'] / 1000
        return None
    return 'ERR %s UNKNOWN' % line.split(' ')[0]


class Device:
    def __init__(self, name, folder, answer):
        self.master, self.slave = pty.openpty()
        tty.setraw(self.slave)      # the slave stays open here, so the master never sees EIO
        os.set_blocking(self.master, False)
        self.link = os.path.join(folder, name)
        if os.path.lexists(self.link):
            os.unlink(self.link)
        os.symlink(os.ttyname(self.slave), self.link)
        self.answer, self.buffer = answer, b''

    def send(self, line):
        try:
            os.write(self.master, (line + '\n').encode('ascii'))
        except BlockingIOError:     # nobody reads the port: the line is lost, as on a radio link
            pass

    def receive(self):
        self.buffer += os.read(self.master, 4096)
        while b'\n' in self.buffer:
            line, self.buffer = self.buffer.split(b'\n', 1)
            reply = self.answer(line.decode('ascii', 'replace').strip())
            if reply:
                self.send(reply)


def report(devices):
    print(json.dumps(dict({d: devices[d].link for d in devices}, **curve())), flush=True)


def main():
    global sweep_end, dump_next
    args = sys.argv[1:]
    folder = args[args.index('--dir') + 1] if '--dir' in args else tempfile.mkdtemp(prefix='pva-devices-')
    apply([a for a in args if '=' in a])
    devices = {'mh': Device('mh', folder, mh_answer),
               'sensor': Device('sensor', folder, lambda l: 'ID SENSOR ' + S['sensor_version'] if l == 'ID?' else None),
               'megger': Device('megger', folder, megger_answer)}
    report(devices)
    next_reading = time.monotonic()
    while True:
        now = time.monotonic()
        if sweep_end and now >= sweep_end:
            sweep_end = None
            devices['mh'].send(sweep_line() if S['unit'] else 'ERR SWEEP NOUNIT')
        if now >= next_reading:
            next_reading = now + S['period_ms'] / 1000
            if S['irr_sensor']:
                devices['sensor'].send('IRR %.4f %d' % (S['g'] * S['sensitivity'] / 1000, S['signal']))
            if S['temp_sensor']:
                devices['sensor'].send('TEMP %.2f %d' % (S['t'], S['signal']))
        if dump_next and now >= dump_next:
            devices['megger'].send(dump.pop(0))
            dump_next = now + S['record_ms'] / 1000 if dump else None
        wait = min([next_reading] + [x for x in (sweep_end, dump_next) if x]) - time.monotonic()
        ready, _, _ = select.select([sys.stdin] + [d.master for d in devices.values()], [], [], max(0.0, wait))
        for d in devices.values():
            if d.master in ready:
                d.receive()
        if sys.stdin in ready:
            line = sys.stdin.readline()
            if not line:
                break
            apply(line.split())
            report(devices)
    for d in devices.values():
        os.unlink(d.link)


if __name__ == '__main__':
    main()
