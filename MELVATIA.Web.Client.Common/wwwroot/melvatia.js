// Script of MELVATIA.Web.Client.Common: the chart functions the chart components call (plain SVG
// drawn into the element with the given id) and the copy CopyToClipboard calls.
(function () {
    var ns = 'http://www.w3.org/2000/svg';
    var colours = ['#0d6efd', '#198754', '#fd7e14', '#6f42c1', '#dc3545', '#20c997', '#6c757d'];

    function svgElement(name, attributes, text) {
        var element = document.createElementNS(ns, name);
        for (var key in attributes) element.setAttribute(key, attributes[key]);
        if (text !== undefined) element.textContent = text;
        return element;
    }

    function newSvg(id, viewBox) {
        var target = document.getElementById(id);
        if (!target) return null;
        target.innerHTML = '';
        var svg = svgElement('svg', { viewBox: viewBox, 'class': 'melvatia-chart', preserveAspectRatio: 'xMidYMid meet' });
        target.appendChild(svg);
        return svg;
    }

    // One ring: each item [{category, value}] is an arc of the circle (circumference 100).
    function drawRing(svg, data, sliceColours) {
        var total = data.reduce(function (sum, item) { return sum + (item.value || 0); }, 0) || 1;
        var offset = 25;
        data.forEach(function (item, index) {
            var share = 100 * (item.value || 0) / total;
            var arc = svgElement('circle', {
                cx: 21, cy: 21, r: 15.915, fill: 'none', 'stroke-width': 6,
                stroke: sliceColours[index % sliceColours.length],
                'stroke-dasharray': share + ' ' + (100 - share), 'stroke-dashoffset': offset
            });
            arc.appendChild(svgElement('title', {}, item.category + ': ' + item.value));
            svg.appendChild(arc);
            offset -= share;
        });
    }

    window.setupDonutChart = function (id, data) {
        var svg = newSvg(id, '0 0 84 42');
        if (!svg || !data) return;
        drawRing(svg, data, colours);
        data.forEach(function (item, index) {
            svg.appendChild(svgElement('rect', { x: 46, y: 6 + index * 6, width: 3, height: 3, fill: colours[index % colours.length] }));
            svg.appendChild(svgElement('text', { x: 51, y: 9 + index * 6, 'font-size': 3.5 }, item.category + ': ' + item.value));
        });
    };

    // data: [{category: "done", value: n}] plus {category: "not done", value: 100 - n} below 100.
    window.setupProgressDonutChart = function (id, data) {
        var svg = newSvg(id, '0 0 42 42');
        if (!svg || !data) return;
        drawRing(svg, data, ['#198754', '#e9ecef']);
        var done = data.length ? data[0].value : 0;
        svg.appendChild(svgElement('text', { x: 21, y: 23.5, 'font-size': 8, 'text-anchor': 'middle' }, done + '%'));
    };

    // dto: {categories: [dates], series: {name: [value per category, or null]}}; one line per series.
    window.setupLineChart = function (id, dto) {
        var svg = newSvg(id, '0 0 400 200');
        if (!svg || !dto || !dto.categories || !dto.categories.length) return;
        var names = Object.keys(dto.series || {});
        var values = [];
        names.forEach(function (name) { dto.series[name].forEach(function (v) { if (v !== null) values.push(v); }); });
        var min = Math.min(0, Math.min.apply(null, values)), max = Math.max.apply(null, values.concat([min + 1]));
        var left = 40, right = 390, top = 10, bottom = 170;
        var x = function (i) { return dto.categories.length > 1 ? left + (right - left) * i / (dto.categories.length - 1) : (left + right) / 2; };
        var y = function (v) { return bottom - (bottom - top) * (v - min) / (max - min); };

        svg.appendChild(svgElement('line', { x1: left, y1: bottom, x2: right, y2: bottom, stroke: '#adb5bd' }));
        svg.appendChild(svgElement('line', { x1: left, y1: top, x2: left, y2: bottom, stroke: '#adb5bd' }));
        svg.appendChild(svgElement('text', { x: left - 3, y: top + 4, 'font-size': 9, 'text-anchor': 'end' }, Math.round(max)));
        svg.appendChild(svgElement('text', { x: left - 3, y: bottom, 'font-size': 9, 'text-anchor': 'end' }, Math.round(min)));
        [0, dto.categories.length - 1].forEach(function (i) {
            svg.appendChild(svgElement('text', { x: x(i), y: bottom + 12, 'font-size': 9, 'text-anchor': 'middle' }, new Date(dto.categories[i]).toLocaleDateString()));
        });

        names.forEach(function (name, index) {
            var colour = colours[index % colours.length];
            var points = dto.series[name].map(function (v, i) { return v === null ? null : x(i) + ',' + y(v); }).filter(function (p) { return p !== null; });
            var line = svgElement('polyline', { points: points.join(' '), fill: 'none', stroke: colour, 'stroke-width': 2 });
            line.appendChild(svgElement('title', {}, name));
            svg.appendChild(line);
            svg.appendChild(svgElement('text', { x: left + index * 90, y: 195, 'font-size': 9, fill: colour }, name));
        });
    };

    // Copies the content of the element with the given id, as HTML and as plain text.
    window.copyToClipboard = function (id) {
        var element = document.getElementById(id);
        if (!element) return;
        return navigator.clipboard.write([new ClipboardItem({
            'text/html': new Blob([element.innerHTML], { type: 'text/html' }),
            'text/plain': new Blob([element.innerText], { type: 'text/plain' })
        })]);
    };
})();
